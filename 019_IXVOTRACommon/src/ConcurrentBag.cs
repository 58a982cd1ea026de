using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace IXVOTRA.Common
{
    public static class ConcurrentBag
    {
        /// <summary>
        /// The lock excludes only other calls to these Remove methods; other bag operations can
        /// still run between Clear and the re-adds.
        /// </summary>
        public static void Remove<T>(this ConcurrentBag<T> bag, List<T> itemlist)
        {
            //添加本地线程锁，保证多线程操作移除和清空等操作顺利。
            lock (bag)
            {
                var removelist = bag.ToList();
                // Each listed item removes one equal element, so extra duplicates stay.
                itemlist.ForEach(currentitem => removelist.Remove(currentitem));
                bag.Clear();
                removelist.ForEach(currentitem => bag.Add(currentitem));
            }
        }
        public static void Remove<T>(this ConcurrentBag<T> bag, T removeitem)
        {
            lock (bag)
            {
                var removelist = bag.ToList();
                removelist.Remove(removeitem);
                bag.Clear();
                removelist.ForEach(currentitem => bag.Add(currentitem));
            }
        }
    }
}
