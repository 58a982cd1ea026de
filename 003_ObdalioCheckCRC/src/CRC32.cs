/*
 * Provides four named 32-bit CRC configurations, each built on first property access through Lazy
 * and then shared by every caller.
 */
using System;

namespace Obdalio.Check.CRC;
public static class CRC32
{
    private static readonly Lazy<CRCAlgorithm> s_LazyDEFAULT =
    new(() => new CRCAlgorithm(
        new CRCAlgorithmParameter("CRC-32", 32, 0x04C11DB7, 0xFFFFFFFF, 0xFFFFFFFF, 1, 1)));

    private static readonly Lazy<CRCAlgorithm> s_LazyC =
        new(() => new CRCAlgorithm(
            new CRCAlgorithmParameter("CRC-32/C", 32, 0x1EDC6F41, 0xFFFFFFFF, 0xFFFFFFFF, 1, 1)));

    private static readonly Lazy<CRCAlgorithm> s_LazyKOOPM =
        new(() => new CRCAlgorithm(
            new CRCAlgorithmParameter("CRC-32/KOOPM", 32, 0x741B8CD7, 0xFFFFFFFF, 0xFFFFFFFF, 1, 1)));

    /// <summary>
    /// Shares DEFAULT's polynomial and initial value but runs without reflection and with no final
    /// XOR.
    /// </summary>
    private static readonly Lazy<CRCAlgorithm> s_LazyMPEG2 =
        new(() => new CRCAlgorithm(
            new CRCAlgorithmParameter("CRC-32/MPEG-2", 32, 0x04C11DB7, 0xFFFFFFFF, 0x00000000, 0, 0)));

    public static CRCAlgorithm DEFAULT { get => s_LazyDEFAULT.Value; }
    public static CRCAlgorithm C { get => s_LazyC.Value; }
    public static CRCAlgorithm KOOPM { get => s_LazyKOOPM.Value; }
    public static CRCAlgorithm MPEG2 { get => s_LazyMPEG2.Value; }
}
