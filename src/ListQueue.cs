/*
 * Keeps items in insertion order, takes them from the front, and throws when Dequeue or Peek is
 * called on an empty queue.
 */
using System.Collections.Generic;

namespace Sellaren
{
	/// <summary>
	/// First-in first-out queue kept in a list.
	/// </summary>
	public class ListQueue<T>
	{
		private List<T> m_items = new List<T>();

		public int Count
		{
			get { return m_items.Count; }
		}

		public void Enqueue(T item)
		{
			m_items.Add(item);
		}

		public T Dequeue()
		{
			if (m_items.Count == 0)
			{
				throw new System.InvalidOperationException("ListQueue is empty.");
			}

			T item = m_items[0];
			// RemoveAt(0) shifts every remaining item, so each dequeue takes time proportional to
			// the count.
			m_items.RemoveAt(0);
			return item;
		}

		public T Peek()
		{
			if (m_items.Count == 0)
			{
				throw new System.InvalidOperationException("ListQueue is empty.");
			}

			return m_items[0];
		}
	}
}
