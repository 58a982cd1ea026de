/*
 * Implicit values run from 0 to 5, making OK the default.
 */
using System;

namespace IXVOTRA.Common.Enum
{
    public enum ActionResult
    {
        OK,
        No,
        Cancel,
        Delete,
        Connect,
        DisConnect
    }
}
