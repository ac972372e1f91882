/*
 * Describes one module type through explicit ModuleInfo members: its fixed ident, channel layout,
 * voltage range and protocol traits, plus a nested description of its user sequences. The channel
 * option list ends with six user entries starting at index 10, which is the first user sequence
 * index the nested class reports.
 */
using System;
using System.Drawing;

namespace LMControlV2
{
    class LM4 : ModuleInfo
    {
        public class usi : UserSeqInfo
        {
            public int getSeqCount() { return 6; }
            /// <summary>
            /// 200 bits per sequence pack into 200 / 8 = 25 bytes, the byte count reported on the
            /// next line.
            /// </summary>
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

        byte ModuleInfo.getIdent() {
            // Written as the first byte of saved configurations and device frames.
            return 10;
        }

        string ModuleInfo.getName() {
            return "Light Module 4 (LM4)";
        }

        int ModuleInfo.getChannelCount() {
            return 6;
        }

        int ModuleInfo.getMaxModes() {
            return 6;
        }

        int ModuleInfo.getDataCount() {
            // Length of the configuration in bytes, not counting the ident and checksum.
            return 29;
        }

        string[] ModuleInfo.getChannelOptions() {
            return channelOptions;
        }

        Color[] ModuleInfo.getChannelColors() {
            return channelColors;
        }

        bool ModuleInfo.hasLipoWarn() {
            return true;
        }

        public decimal getMaxVolt() { return 25; }

        public decimal getMinVolt() { return 0; }

        bool ModuleInfo.canReadPulse() { return false; }

        public ChecksumGenerator getChecksumGen() { return new CRCChecksum(); }

        public bool hasUserSeqs() { return true; }

        public UserSeqInfo getUserSeqInfo() { return new usi(); }

        public bool isHalfDuplex() { return false; }
    }
}
