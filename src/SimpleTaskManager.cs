using UnityEngine;

namespace Sellaren
{
	/// <summary>
	/// A very simple manager class to manage long-lasting tasks
	/// that can not run at the same time.
	/// 
	/// Tasks should take care of calling the onComplete callback
	/// after they are finished.
	/// </summary>
	public class SimpleTaskManager
	{
		/// <summary>
		/// A task returns true when it was accepted to run now; false leaves it at the head of the
		/// queue to retry next frame.
		/// </summary>
		public delegate bool Task(OnComplete onComplete);
		public delegate void OnComplete();

		private ListQueue<TaskWrapper> m_tasks;
		private TaskWrapper m_currentTask;

		public SimpleTaskManager()
		{
			m_tasks = new ListQueue<TaskWrapper>();
		}

		/// <summary>
		/// Update is called once per frame
		/// </summary>
		public void Update()
		{
			if ( m_currentTask != null )
			{
				if( m_currentTask.complete == false )
					return;

				// Wrappers are pooled, so a finished wrapper is reset and reused; nothing may keep
				// a reference to it.
				s_taksWrappersPool.ReturnItem( m_currentTask );
				m_currentTask = null;
			}

			if ( m_tasks.Count == 0 )
				return;

			m_currentTask = m_tasks.Peek();

			// Run is called every frame for the head task until it returns true.
			bool tryCompleteNow = m_currentTask.Run();
			if ( tryCompleteNow == true )
			{
				m_tasks.Dequeue();
				// Recursing checks completion at once, so a task that finished synchronously frees
				// the slot and the next task starts in the same frame.
				Update();
			}
			else
			{
				m_currentTask = null;
			}
		}

		/// <summary>
		/// Adds the task to the list.
		/// </summary>
		/// <param name="task">Task.</param>
		public void AddTask(Task task)
		{
			TaskWrapper wrapper = s_taksWrappersPool.GetItem();
			wrapper.SetTask( task );
			m_tasks.Enqueue( wrapper );
		}

		/// <summary>
		/// Resets a task wrapper.
		/// </summary>
		/// <param name="taskWrapper">Task wrapper.</param>
		private static void ResetTaskWrapper( TaskWrapper taskWrapper )
		{
			taskWrapper.Reset();
		}

		/// <summary>
		/// A wrapper for our task, here we have access to private data
		/// like whether the task is complete or not.
		/// </summary>
		private class TaskWrapper
		{
			private Task m_task;
			private bool m_complete;

			/// <summary>
			/// Gets a value indicating whether this
			/// instance is complete.
			/// </summary>
			/// <value><c>true</c> if this instance is complete; otherwise, <c>false</c>.</value>
			public bool complete
			{
				get
				{
					return m_complete;
				}
			}

			public TaskWrapper()
			{
				
			}

			private void HandleOnComplete()
			{
				m_complete = true;
			}

			public void SetTask( Task task )
			{
				m_task = task;
			}

			public bool Run()
			{
				return m_task( HandleOnComplete );
			}

			public void Reset()
			{
				m_task = null;
				m_complete = false;
			}
		}

		/// <summary>
		/// Despite the s_ prefix this pool is per instance, not static.
		/// </summary>
		private SimplePool<TaskWrapper> s_taksWrappersPool = new SimplePool<TaskWrapper>( ResetTaskWrapper );
	}
}
