/*
 * Small reuse pool for QuaderiaData packets: released items are cleared and kept up to ten,
 * further releases are dropped, and Get returns a new instance when empty.
 */
using System.Collections.Concurrent;

namespace Network
{
	public class PorcelainPool
	{
		private const int MaxSize = 10;
		private readonly ConcurrentBag<QuaderiaData> _data = new ConcurrentBag<QuaderiaData>();
		private int _counter;

		public void Release(QuaderiaData item)
		{
			if (_counter < MaxSize)
			{
				item.Clear();
				_data.Add(item);
				_counter++;
			}
		}

		public QuaderiaData Get()
		{
			if (_data.TryTake(out var item))
			{
				_counter--;
				return item;
			}

			return new QuaderiaData();
		}

		public int Size()
		{
			return _data.Count;
		}
	}
}
