/*
 * Contract for computing a one-byte checksum over an array or list.
 */
using System.Collections.Generic;

namespace LMControlV2
{
    public interface ChecksumGenerator
    {
        byte checksum(byte[] data);
        byte checksum(List<byte> data);
    }
}
