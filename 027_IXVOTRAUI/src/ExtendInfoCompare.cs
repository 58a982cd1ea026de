/*
 * Orders ExtendInfo items by ascending SortIndex, for use with sorting APIs that take a comparer.
 */
using System.Collections.Generic;

namespace IXVOTRA.UI
{
    public class ExtendInfoCompare : IComparer<ExtendInfo>
    {
        public int Compare(ExtendInfo info1, ExtendInfo info2)
        {
            return info1.SortIndex.CompareTo(info2.SortIndex);
        }
    }
}
