using System.Collections.Generic;

namespace LMControlV2
{
    /// <summary>
    /// CRC-8/MAXIM: reflected polynomial 0x8C, initial value 0, no final XOR. The checksum of data
    /// followed by its own checksum is 0.
    /// </summary>
    class CRCChecksum : ChecksumGenerator
    {
        public byte checksum(byte[] data)
        {
            byte crc = 0;
            foreach (byte d in data)
            {
                crc ^= d;
                for (int bit = 0; bit < 8; bit++)
                {
                    if ((crc & 1) != 0)
                        crc = (byte)((crc >> 1) ^ 0x8C);
                    else
                        crc >>= 1;
                }
            }
            return crc;
        }

        public byte checksum(List<byte> data)
        {
            return checksum(data.ToArray());
        }
    }
}
