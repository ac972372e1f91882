/*
 * Describes the LM5 module type. It has the same channel options, colors, user sequence layout and
 * 29-byte configuration as the LM4 description. It differs in its ident, a higher maximum voltage,
 * pulse reading support and half-duplex communication.
 */
using System;
using System.Drawing;

namespace LMControlV2
{
    class LM5 : ModuleInfo
    {
        /// <summary>
        /// Six user sequences of 200 bits, sent as 25 bytes each and numbered from index 10 to
        /// match "User 1" in the options.
        /// </summary>
        public class usi : UserSeqInfo
        {
            public int getSeqCount() { return 6; }
            public int getBitLen() { return 200; }
            public int getByteCount() { return 25; }
            public int getFirstUserSeqIndex() { return 10; }
        }

        private string[] channelOptions = {
            "Wing-Strobe", "ACL", "Tail-Strobe", "Permanent", "Blink (1 Hz)", "3x-Strobe", "Slow Blink (0,5 Hz)", "Fast Blink",
                                                "Half ACL", "Half Strobe",
                                                "User 1", "User 2", "User 3", "User 4", "User 5", "User 6"
                                             };

        private Color[] channelColors = {
            Color.Black, Color.Brown, Color.Red, Color.Orange, Color.Yellow, Color.Green
        };

        byte ModuleInfo.getIdent()
        {
            // Written ahead of the settings in saved files and device frames, and read back to
            // pick the module description.
            return 14;
        }

        string ModuleInfo.getName()
        {
            return "Light Module 5 (LM5)";
        }

        int ModuleInfo.getChannelCount()
        {
            return 6;
        }

        int ModuleInfo.getMaxModes()
        {
            return 6;
        }

        int ModuleInfo.getDataCount()
        {
            return 29;
        }

        string[] ModuleInfo.getChannelOptions()
        {
            return channelOptions;
        }

        Color[] ModuleInfo.getChannelColors()
        {
            return channelColors;
        }

        bool ModuleInfo.hasLipoWarn()
        {
            return true;
        }

        public decimal getMaxVolt() { return 26; }

        public decimal getMinVolt() { return 0; }

        /// <summary>
        /// Reports that pulse readings are available, unlike the LM4 description.
        /// </summary>
        bool ModuleInfo.canReadPulse() { return true; }

        public ChecksumGenerator getChecksumGen() { return new CRCChecksum(); }

        public bool hasUserSeqs() { return true; }

        public UserSeqInfo getUserSeqInfo() { return new usi(); }

        /// <summary>
        /// Reports half-duplex communication; Communicator drops echoed request bytes only when the
        /// CommConfig halfduplex flag is set.
        /// </summary>
        public bool isHalfDuplex() { return true; }
    }
}
