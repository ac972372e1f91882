/*
 * Holds one module's settings, decoded from the flat settings byte list and encoded back into it
 * in the same order. set splits the data into three parts: getChannelCount() channel-type bytes,
 * then one ModeMap byte per mode up to getMaxModes(), then every remaining byte up to
 * getDataCount(), which is kept unchanged in rest. getAsByteList joins the same three parts in the
 * same order, so encoding what set decoded gives the same bytes back. User sequences are kept
 * apart from this byte list. setToDefault or set must run before the getters are used, because
 * they are what fill the fields.
 */
using System.Collections.Generic;

namespace LMControlV2
{
    /// <summary>
    /// The settings of one module: the channel types, one ModeMap per mode, the settings bytes
    /// after them as they came, and the sequences.
    /// </summary>
    class ModuleConfig
    {
        private Channels channels;
        private ModeMap[] modeMaps;
        private byte[] rest;
        private UserSequences sequences;

        /// <summary>
        /// data holds getDataCount() settings bytes, without ident and checksum.
        /// </summary>
        public void set(List<byte> data, ModuleInfo info)
        {
            int chanCount = info.getChannelCount();
            this.channels = new Channels(chanCount);
            // Example: with 6 channels, 6 modes and 29 data bytes, bytes 0-5 go to channels, bytes
            // 6-11 go to the mode maps and bytes 12-28 (17 bytes) go to rest.
            this.channels.setAllChannels(data.GetRange(0, chanCount).ToArray());
            this.modeMaps = new ModeMap[info.getMaxModes()];
            for (int i = 0; i < this.modeMaps.Length; i++)
            {
                this.modeMaps[i] = new ModeMap(chanCount);
                this.modeMaps[i].set(data[chanCount + i]);
            }
            int used = chanCount + this.modeMaps.Length;
            // If data is shorter than getDataCount(), GetRange throws ArgumentException. Bytes
            // beyond getDataCount() are dropped.
            this.rest = data.GetRange(used, info.getDataCount() - used).ToArray();
        }

        /// <summary>
        /// The output order (channels, mode bytes, rest) mirrors set.
        /// </summary>
        public List<byte> getAsByteList(ModuleInfo info)
        {
            List<byte> data = new List<byte>(this.channels.getAllChannels());
            foreach (ModeMap modeMap in this.modeMaps)
            {
                data.Add(modeMap.get());
            }
            data.AddRange(this.rest);
            return data;
        }

        public void setToDefault(ModuleInfo info)
        {
            set(new List<byte>(new byte[info.getDataCount()]), info);
            if (info.hasUserSeqs())
            {
                int bitLen = info.getUserSeqInfo().getBitLen();
                // Each channel option gets one sequence, and each sequence is bitLen '0'
                // characters.
                this.sequences = new UserSequences(info.getChannelOptions().Length, bitLen);
                for (int i = 0; i < info.getChannelOptions().Length; i++)
                {
                    this.sequences.setSequence(i, new string('0', bitLen));
                }
            }
        }

        /// <summary>
        /// One entry per row, for every channel option index.
        /// </summary>
        public void setSequences(byte[][] seqs, ModuleInfo info)
        {
            // The sequence count comes from seqs.Length, not from info.
            this.sequences = new UserSequences(seqs.Length, info.getUserSeqInfo().getBitLen(), seqs);
        }

        public byte[] getSequenceAsBytes(int nr)
        {
            // sequences stays null until setToDefault has run on a module with user sequences, or
            // until setSequences has run.
            return this.sequences.getBytes(nr);
        }

        public Channels getChannels()
        {
            return this.channels;
        }

        public ModeMap[] getModeMaps()
        {
            return this.modeMaps;
        }

        public UserSequences getUserSequences()
        {
            return this.sequences;
        }
    }
}
