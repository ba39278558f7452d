/*
 * Reuses objects of a type with a parameterless constructor. GetItem hands back the most recently
 * returned item, or builds a new one when none are stored. ReturnItem runs the optional reset
 * action before storing the item, with no size limit.
 */
using System.Collections.Generic;

namespace Sellaren {

	public class SimplePool<T> where T : new () {
		
		private System.Action<T> m_resetFunc;
		private List<T> m_items = new List<T> ();

		public SimplePool (System.Action<T> resetFunc = null) {
			m_resetFunc = resetFunc;
		}

		public T GetItem () {
			if (m_items.Count > 0) {
				var lastIndex = m_items.Count - 1;
				var item  = m_items[lastIndex];
				m_items.RemoveAt (lastIndex);
				return item;
			}
			return new T ();
		}

		public void ReturnItem (T item) {
			if (m_resetFunc != null) {
				m_resetFunc (item);
			}
			m_items.Add (item);
		}
	}
}
