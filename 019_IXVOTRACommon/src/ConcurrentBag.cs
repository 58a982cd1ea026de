using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace IXVOTRA.Common
{
    public static class ConcurrentBag
    {
        /// <summary>
        /// The lock excludes only other calls to these Remove methods; other bag operations can
        /// still run between taking the items out and the re-adds.
        /// </summary>
        public static void Remove<T>(this ConcurrentBag<T> bag, List<T> itemlist)
        {
            //添加本地线程锁，保证多线程操作移除和清空等操作顺利。
            lock (bag)
            {
                var removelist = new List<T>();
                T taken;
                while (bag.TryTake(out taken)) removelist.Add(taken);
                // Each listed item removes one equal element, so extra duplicates stay.
                itemlist.ForEach(currentitem => removelist.Remove(currentitem));
                removelist.ForEach(currentitem => bag.Add(currentitem));
            }
        }
        public static void Remove<T>(this ConcurrentBag<T> bag, T removeitem)
        {
            lock (bag)
            {
                var removelist = new List<T>();
                T taken;
                while (bag.TryTake(out taken)) removelist.Add(taken);
                removelist.Remove(removeitem);
                removelist.ForEach(currentitem => bag.Add(currentitem));
            }
        }
    }
}
