/*
 * Reusable pool of plain objects: Fetch hands out recycled items or new ones, and Reset returns
 * every fetched item at once.
 */
using System;
using System.Collections.Generic;

namespace Belsavel.Core
{
	public class ObjectRegistry<T> where T : new()
	{
		/// <summary>
		/// Called on each item as Reset returns it, giving a place to clear its state before reuse.
		/// </summary>
		public Action<T> onDumpAction;

		private List<T> _fetched = new List<T>();
		private Stack<T> _available = new Stack<T>();

		public T Fetch()
		{
			// A new instance is created only when no recycled one is available.
			T item = _available.Count > 0 ? _available.Pop() : new T();
			_fetched.Add(item);
			return item;
		}

		/// <summary>
		/// Returns every item fetched since the last Reset in one step; items cannot be returned
		/// singly.
		/// </summary>
		public void Reset()
		{
			foreach (T item in _fetched)
			{
				if (onDumpAction != null)
				{
					onDumpAction(item);
				}
				_available.Push(item);
			}
			_fetched.Clear();
		}
	}
}
