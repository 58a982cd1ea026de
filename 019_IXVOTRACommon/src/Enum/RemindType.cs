/*
 * Reminder timing is either a fixed date-time or a period; FixedDateTime is 0.
 */
using System;

namespace IXVOTRA.Common.Enum
{
    public enum RemindType
    {
        FixedDateTime,
        Period
    }
}
