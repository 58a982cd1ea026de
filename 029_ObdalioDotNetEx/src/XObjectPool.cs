/*
 * Get takes a pooled item from a ConcurrentBag, or makes a new one with the generator when the bag
 * is empty; Return puts an item back without checks.
 */
using System;
using System.Collections.Concurrent;

namespace Obdalio.DotNetEx
{
	public class XObjectPool<T>
	{
		private readonly ConcurrentBag<T> _Objects;
        private readonly Func<T> _ObjectGenerator;

		public XObjectPool(Func<T> objectGenerator)
		{
			_ObjectGenerator = objectGenerator ?? throw new ArgumentNullException("objectGenerator");
			_Objects = new ConcurrentBag<T>();
		}

		public T Get() => _Objects.TryTake(out T item) ? item : _ObjectGenerator();

		public void Return(T item) => _Objects.Add(item);
	}
}
