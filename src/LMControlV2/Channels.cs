/*
 * Stores one byte type code per channel in an array whose length is fixed at construction, read
 * and written by index or in bulk.
 */
namespace LMControlV2
{
    class Channels
    {
        private byte[] channels;

        public Channels(int chanCount)
        {
            channels = new byte[chanCount];
        }

        public byte getType(int channel)
        {
            return channels[channel];
        }

        public void setType(int channel, int type)
        {
            // The cast keeps only the low eight bits, so a type of 300 is stored as 44.
            this.channels[channel] = (byte)type;
        }

        public void setAllChannels(byte[] allChannels)
        {
            // Copies exactly as many entries as this object has channels, so a shorter source
            // throws and extra source entries are ignored.
            for (int i = 0; i < channels.Length; i++)
            {
                channels[i] = allChannels[i];
            }
        }

        public byte[] getAllChannels()
        {
            // Returns the internal array itself, so writes by callers change these channels.
            return this.channels;
        }

        public byte getTypeNumber(int i)
        {
            return this.channels[i];
        }

        public override string ToString()
        {
            string str = "";
            for (int i = 0; i < channels.Length; i++)
            {
                str += "Channel " + i + ": " + getType(i) + " (" + getTypeNumber(i) + ")\n";
            }
            return str;
        }
    }
}
