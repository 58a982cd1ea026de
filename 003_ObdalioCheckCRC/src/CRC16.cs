/*
 * Provides named 16-bit CRC configurations as shared CRCAlgorithm instances. Each of the nine Lazy
 * fields builds its instance, and with it the 256-entry lookup table, only on the first read of a
 * property that uses it. Lazy's default mode runs that factory once even when threads race, so
 * every caller gets the same instance for a given configuration.
 */
using System;

namespace Obdalio.Check.CRC;

public static class CRC16
{
    /// <summary>
    /// Arguments are name, width, polynomial, initial register, final XOR, and the reflect-in and
    /// reflect-out flags; any nonzero flag turns reflection on.
    /// </summary>
    private static readonly Lazy<CRCAlgorithm> s_LazyCCITT =
        new(() => new CRCAlgorithm(
            new CRCAlgorithmParameter("CRC-16/CCITT", 16, 0x1021, 0x0000, 0x0000, 1, 1)));

    private static readonly Lazy<CRCAlgorithm> s_LazyCCITT_FALSE =
        new(() => new CRCAlgorithm(
            new CRCAlgorithmParameter("CRC-16/CCITT-FALSE", 16, 0x1021, 0xFFFF, 0x0000, 0, 0)));

    private static readonly Lazy<CRCAlgorithm> s_LazyIBM =
        new(() => new CRCAlgorithm(
            new CRCAlgorithmParameter("CRC-16/IBM", 16, 0x8005, 0x0000, 0x0000, 1, 1)));

    /// <summary>
    /// Same as IBM except for the final XOR of 0xFFFF, so its result is IBM's result with all 16
    /// bits inverted.
    /// </summary>
    private static readonly Lazy<CRCAlgorithm> s_LazyMAXIM =
        new(() => new CRCAlgorithm(
            new CRCAlgorithmParameter("CRC-16/MAXIM", 16, 0x8005, 0x0000, 0xFFFF, 1, 1)));

    private static readonly Lazy<CRCAlgorithm> s_LazyUSB =
        new(() => new CRCAlgorithm(
            new CRCAlgorithmParameter("CRC-16/USB", 16, 0x8005, 0xFFFF, 0xFFFF, 1, 1)));

    /// <summary>
    /// MODBUS and USB differ only in the final XOR, so a USB value equals the MODBUS value XOR
    /// 0xFFFF.
    /// </summary>
    private static readonly Lazy<CRCAlgorithm> s_LazyMODBUS =
        new(() => new CRCAlgorithm(
            new CRCAlgorithmParameter("CRC-16/MODBUS", 16, 0x8005, 0xFFFF, 0x0000, 1, 1)));

    private static readonly Lazy<CRCAlgorithm> s_LazyX25 =
        new(() => new CRCAlgorithm(
            new CRCAlgorithmParameter("CRC-16/X25", 16, 0x1021, 0xFFFF, 0xFFFF, 1, 1)));

    private static readonly Lazy<CRCAlgorithm> s_LazyXMODEM =
        new(() => new CRCAlgorithm(
            new CRCAlgorithmParameter("CRC-16/XMODEM", 16, 0x1021, 0x0000, 0x0000, 0, 0)));

    private static readonly Lazy<CRCAlgorithm> s_LazyDNP =
        new(() => new CRCAlgorithm(
            new CRCAlgorithmParameter("CRC-16/DNP", 16, 0x3D65, 0x0000, 0xFFFF, 1, 1)));

    public static CRCAlgorithm CCITT { get => s_LazyCCITT.Value; }
    /// <summary>
    /// Reads the same Lazy as CCITT_FALSE, so both properties return one shared instance.
    /// </summary>
    public static CRCAlgorithm DEFAULT { get => s_LazyCCITT_FALSE.Value; }
    public static CRCAlgorithm CCITT_FALSE { get => s_LazyCCITT_FALSE.Value; }
    public static CRCAlgorithm IBM { get => s_LazyIBM.Value; }
    public static CRCAlgorithm MAXIM { get => s_LazyMAXIM.Value; }
    public static CRCAlgorithm USB { get => s_LazyUSB.Value; }
    public static CRCAlgorithm MODBUS { get => s_LazyMODBUS.Value; }
    public static CRCAlgorithm X25 { get => s_LazyX25.Value; }
    public static CRCAlgorithm XMODEM { get => s_LazyXMODEM.Value; }
    public static CRCAlgorithm DNP { get => s_LazyDNP.Value; }
}
