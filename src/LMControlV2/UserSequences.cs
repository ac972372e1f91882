/*
 * Keeps each user sequence as a string of '0'/'1' characters and converts it to packed bytes and
 * back. Bits are ordered most significant first within each byte. The bit count fixes both how
 * many bytes getBytes produces and how many characters a byte array turns into.
 */
using System;

namespace LMControlV2
{
    public class UserSequences
    {
        private string[] seqs;
        int bitcount;

        public UserSequences(int seqcount, int bitcount)
        {
            seqs = new string[seqcount];
            this.bitcount = bitcount;
        }

        /// <summary>
        /// seqCount must be at least the number of rows in data, or setSequence indexes past the
        /// array.
        /// </summary>
        public UserSequences(int seqCount, int bitCount, byte[][] data)
        {
            seqs = new string[seqCount];
            this.bitcount = bitCount;
            for (int b = 0; b < data.GetLength(0); b++)
            {
                setSequence(b, data[b]);
            }
        }

        public String getString(int nr)
        {
            // Null for a sequence that was never set.
            return seqs[nr];
        }

        public void setSequence(int nr, byte[] data)
        {
            seqs[nr] = bytesToString(data, bitcount);
        }

        public void setSequence(int nr, String s)
        {
            seqs[nr] = s;
        }

        public byte[] getBytes(int nr)
        {
            // Integer division drops a partial byte: 200 bits give 25 bytes, and 203 bits also
            // give 25, losing the last 3. The sequence must have been set first.
            return stringToBytes(seqs[nr], bitcount / 8); //ohne rest
        }

        /// <summary>
        /// Packs characters 8 at a time, most significant bit first. Bits past the end of the
        /// string count as 0, so an empty string gives all 0.
        /// </summary>
        private static byte[] stringToBytes(string s, int bytecount)
        {
            byte[] data = new byte[bytecount];

            byte curbyte;
            int pos = 0;
            char[] chars = s.ToCharArray();
            for (int b = 0; b < data.Length; b++)
            {
                curbyte = 0;
                for (int bit = 0; bit < 8; bit++)
                {
                    curbyte <<= 1;
                    // Any character other than '1' counts as a 0 bit, and characters beyond
                    // bytecount * 8 are ignored. For example, "101" with one byte gives 10100000 =
                    // 0xA0.
                    if (pos < chars.Length && chars[pos] == '1') curbyte++;
                    pos++;
                }
                data[b] = curbyte;
            }
            return data;
        }

        private static string bytesToString(byte[] data, int bitcount)
        {
            string ret = "";
            int count = 0;
            for (int b = 0; b < data.Length; b++)
            {
                byte mask = 0x80;
                for (int bpos = 0; bpos < 8; bpos++)
                {
                    if ((data[b] & mask) > 0)
                    {
                        ret += "1";
                    }
                    else
                    {
                        ret += "0";
                    }
                    count++;
                    // For example, 0xA0 with bitcount 3 gives "101".
                    if (count == bitcount) return ret; //chop off padding after the needed bits
                    mask >>= 1;
                }
            }
            return ret;
        }
    }
}
