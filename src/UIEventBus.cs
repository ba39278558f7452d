using System;
using System.Collections.Generic;

namespace Sellaren
{
	/// <summary>
	/// Delivers UI events to the handlers registered for the event's class, at once and in
	/// registration order.
	/// </summary>
	public class UIEventBus
	{
		private Dictionary<Type, List<IUIEventHandler>> m_handlers = new Dictionary<Type, List<IUIEventHandler>>();

		public void RegisterHandler<T>(IUIEventHandler handler) where T : UIEventBase
		{
			List<IUIEventHandler> handlers;
			if (!m_handlers.TryGetValue(typeof(T), out handlers))
			{
				handlers = new List<IUIEventHandler>();
				m_handlers.Add(typeof(T), handlers);
			}

			if (!handlers.Contains(handler))
			{
				handlers.Add(handler);
			}
		}

		public void UnregisterHandler<T>(IUIEventHandler handler) where T : UIEventBase
		{
			List<IUIEventHandler> handlers;
			if (m_handlers.TryGetValue(typeof(T), out handlers))
			{
				handlers.Remove(handler);
			}
		}

		public void FireEvent(UIEventBase uiEvent)
		{
			List<IUIEventHandler> handlers;
			if (uiEvent == null || !m_handlers.TryGetValue(uiEvent.GetType(), out handlers))
			{
				return;
			}

			// A copy, so handlers may register or unregister while the event is delivered.
			IUIEventHandler[] current = handlers.ToArray();
			for (int i = 0; i < current.Length; i++)
			{
				current[i].HandleEvent(uiEvent);
			}
		}
	}
}
