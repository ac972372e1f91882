/*
 * Checks that CRCChecksum gives the CRC-8/MAXIM check value 0xA1 for ASCII "123456789", and that
 * appending that checksum makes the whole list's checksum zero.
 */
using System.Collections.Generic;
using System.Text;

using LMControlV2;
using Xunit;

public class CRCChecksumTests
{
    [Fact]
    public void checkValueAndDataFollowedByItsChecksumGiveZero()
    {
        CRCChecksum crc = new CRCChecksum();
        byte[] data = Encoding.ASCII.GetBytes("123456789");
        Assert.Equal(0xA1, crc.checksum(data));
        List<byte> withCrc = new List<byte>(data);
        withCrc.Add(crc.checksum(withCrc));
        Assert.Equal(0, crc.checksum(withCrc));
    }
}
