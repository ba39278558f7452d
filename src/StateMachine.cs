using System;
using System.Collections.Generic;
using System.Reflection;

namespace Sellaren
{
	/// <summary>
	/// A behaviour whose states are the values of an enum. Each state may have methods named
	/// State_EnterState, State_Update and State_ExitState; setting currentState runs the old
	/// state's exit and the new state's enter, and SMUpdate runs the current state's update.
	/// </summary>
	public class StateMachine : BaseObject
	{
		private class StateMethods
		{
			public Action enter;
			public Action update;
			public Action exit;
		}

		private Dictionary<Enum, StateMethods> m_states = new Dictionary<Enum, StateMethods>();
		private Enum m_currentState;
		private StateMethods m_current;

		public Enum currentState
		{
			get { return m_currentState; }
			set
			{
				if (value != null && value.Equals(m_currentState))
				{
					return;
				}

				if (m_current != null && m_current.exit != null)
				{
					m_current.exit();
				}

				m_currentState = value;
				m_current = null;
				if (value != null)
				{
					m_states.TryGetValue(value, out m_current);
				}

				if (m_current != null && m_current.enter != null)
				{
					m_current.enter();
				}
			}
		}

		protected void InitializeStates<T>() where T : struct, IConvertible
		{
			m_states.Clear();
			foreach (T state in Enum.GetValues(typeof(T)))
			{
				string stateName = state.ToString();
				StateMethods methods = new StateMethods();
				methods.enter = FindStateMethod(stateName + "_EnterState");
				methods.update = FindStateMethod(stateName + "_Update");
				methods.exit = FindStateMethod(stateName + "_ExitState");
				m_states[(Enum)(object)state] = methods;
			}
		}

		protected void SMUpdate()
		{
			if (m_current != null && m_current.update != null)
			{
				m_current.update();
			}
		}

		private Action FindStateMethod(string methodName)
		{
			MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (method == null)
			{
				return null;
			}
			return (Action)Delegate.CreateDelegate(typeof(Action), this, method);
		}
	}
}
