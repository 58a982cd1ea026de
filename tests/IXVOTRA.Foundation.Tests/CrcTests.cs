/*
 * Runs each CRC8, CRC16 and CRC32 preset over the ASCII digits "123456789" and compares the result
 * with its catalogue check value. Also checks that the offset-and-length overload covers only the
 * slice it is given.
 */
using System.Text;
using Obdalio.Check.CRC;

namespace IXVOTRA.Foundation.Tests;

public class CrcTests
{
    /// <summary>
    /// The nine ASCII digits are the usual CRC check input, so each expected value below is that
    /// preset's standard check value.
    /// </summary>
    private static readonly byte[] s_Check = Encoding.ASCII.GetBytes("123456789");

    /// <summary>
    /// Each row pairs a preset with its expected value; the u suffix makes it a uint, matching the
    /// test's uint parameter.
    /// </summary>
    public static IEnumerable<object[]> CheckValues()
    {
        yield return new object[] { CRC8.DEFAULT, 0xF4u };
        yield return new object[] { CRC8.ITU, 0xA1u };
        yield return new object[] { CRC8.ROHC, 0xD0u };
        yield return new object[] { CRC8.MAXIM, 0xA1u };
        yield return new object[] { CRC16.CCITT, 0x2189u };
        yield return new object[] { CRC16.CCITT_FALSE, 0x29B1u };
        yield return new object[] { CRC16.IBM, 0xBB3Du };
        yield return new object[] { CRC16.MAXIM, 0x44C2u };
        yield return new object[] { CRC16.USB, 0xB4C8u };
        yield return new object[] { CRC16.MODBUS, 0x4B37u };
        yield return new object[] { CRC16.X25, 0x906Eu };
        yield return new object[] { CRC16.XMODEM, 0x31C3u };
        yield return new object[] { CRC16.DNP, 0xEA82u };
        yield return new object[] { CRC32.DEFAULT, 0xCBF43926u };
        yield return new object[] { CRC32.C, 0xE3069283u };
        yield return new object[] { CRC32.KOOPM, 0x2D3DD0AEu };
        yield return new object[] { CRC32.MPEG2, 0x0376E6E7u };
    }

    [Theory]
    [MemberData(nameof(CheckValues))]
    public void EachAlgorithmGivesItsCatalogueCheckValue(CRCAlgorithm algorithm, uint expected)
    {
        Assert.Equal(expected, algorithm.CheckSum(s_Check));
    }

    [Fact]
    public void ChecksumOverAWindowEqualsChecksumOfThatSlice()
    {
        byte[] framed = new byte[] { 0xAA, 0xBB }.Concat(s_Check).ToArray();
        // Offset 2 and length 9 skip the two prefix bytes, so the result must equal the checksum
        // of the bare digits.
        Assert.Equal(CRC16.MODBUS.CheckSum(s_Check), CRC16.MODBUS.CheckSum(framed, 2, s_Check.Length));
    }
}
