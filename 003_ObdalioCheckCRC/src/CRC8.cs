/*
 * Provides four named 8-bit CRC configurations as lazily built, shared CRCAlgorithm instances.
 */
using System;

namespace Obdalio.Check.CRC;

public static class CRC8
{
    private static readonly Lazy<CRCAlgorithm> s_lazyDefault=
        new(()=> new(new CRCAlgorithmParameter("CRC-8", 8, 0x07, 0x00, 0x00, 0, 0)));

    /// <summary>
    /// Differs from DEFAULT only in the final XOR, so an ITU result is the DEFAULT result XOR 0x55.
    /// </summary>
    private static readonly Lazy<CRCAlgorithm> s_lazyITU =
        new(()=> new(new CRCAlgorithmParameter("CRC-8/ITU", 8, 0x07, 0x00, 0x55, 0, 0)));

    private static readonly Lazy<CRCAlgorithm> s_lazyROHC =
        new(()=> new(new CRCAlgorithmParameter("CRC-8/ROHC", 8, 0x07, 0xFF, 0x00, 1, 1)));

    private static readonly Lazy<CRCAlgorithm> s_lazyMAXIM =
        new(()=> new(new CRCAlgorithmParameter("CRC-8/MAXIM", 8, 0x31, 0x00, 0x00, 1, 1)));

    public static CRCAlgorithm DEFAULT { get => s_lazyDefault.Value; }
    public static CRCAlgorithm ITU { get => s_lazyITU.Value; }
    public static CRCAlgorithm ROHC { get => s_lazyROHC.Value; }
    public static CRCAlgorithm MAXIM { get => s_lazyMAXIM.Value; }
}
