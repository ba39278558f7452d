/*
 * Serializes access to a StandaloneStorage backend. Each load, save, delete, refresh or external
 * action is queued as a task, and only one task runs at a time. A task starts from EnqueueTask or
 * Update, at most once between two Update calls and only while the backend is not busy; the
 * backend's completion callback clears the current task. User callbacks are queued and run at the
 * start of the next Update, and the serializable methods wrap the string ones with JsonUtility.
 */
using UnityEngine;
using System;

namespace Sellaren
{
    /// <summary>
    /// Pairs an outcome code with a free-form info string; the one-argument constructor uses an
    /// empty string.
    /// </summary>
    public class StorageResult
    {
        public enum Type
        {
            Loaded,
            LoadNotFound,
            LoadError,
            Saved,
            SaveCorrupted,
            SaveNoSpace,
            SaveGenericError,
            Deleted,
            DeleteNotFound,
            DeleteError,
            ChangesApplied,
            ChangesError,
            SaveError
        };

        public Type type;
        public string info;

        public StorageResult(Type parType)
            :this(parType, String.Empty)
        {

        }

        public StorageResult(Type parType, string parInfo)
        {
            type = parType;
            info = parInfo;
        }
    }

    public class StorageManager : IDisposable, IPlatformDependent
	{
		#region callback delegates

		public delegate void RefresComplete( RefreshResult result );
		public delegate void LoadComplete<T>( LoadResult<T> result );
		public delegate void SaveComplete( SaveResult result );
		public delegate void DeleteComplete( DeleteResult result );

		public class LoadResult<T> : StorageDataResult<T>
		{
			public LoadResult( StorageResult.Type parType, T parData, string parInfo ) : base( parType, parData, parInfo ) { }
		}

		public class SaveResult : StorageResult
		{
			public SaveResult( StorageResult.Type parType, string parInfo ) : base( parType, parInfo ) { }
		}

		public class DeleteResult : StorageResult
		{
			public DeleteResult( StorageResult.Type parType, string parInfo ) : base( parType, parInfo ) { }
		}

		public class RefreshResult : StorageResult
		{
			public RefreshResult( StorageResult.Type parType, string parInfo ) : base( parType, parInfo ) { }
		}

		#endregion

		#region Public methods
		public StorageManager(MonoBehaviour coroutineStarter)
		{
            m_coroutineStarter = coroutineStarter;
			Init();
		}

		/// <summary>
		/// True while any task is still waiting; the running task has already left the queue and is
		/// not counted.
		/// </summary>
		public bool hasTasks
		{
			get
			{
				return m_tasks.Count > 0;
			}
		}

		public object api
		{
			get
			{
				return m_api;
			}
		}

		/// <summary>
		/// Creates a new backend and empty task and callback queues, and clears the current task;
		/// the constructor calls it, and calling it again drops any pending tasks and callbacks.
		/// </summary>
		public void Init()
		{
			m_api = new StandaloneStorage(m_coroutineStarter);
			m_tasks = new ListQueue<Action>();
			m_currentTask = null;
			m_callbacks = new ListQueue<Action>();
		}

		public void Dispose()
		{
			if ( m_api != null )
			{
				m_api.Dispose();
			}
		}

		//this is called once per frame manually
		public void Update()
		{
			// In debug builds, logs each time the waiting queue reaches a new maximum length,
			// along with the current task and the backend's busy flag.
			if ( Debug.isDebugBuild && m_tasks.Count > m_debugTaskQueueMaxLength )
			{
				m_debugTaskQueueMaxLength = m_tasks.Count;
				Debug.Log( "StorageManager: the new maximum length of the tasks queue is " + m_debugTaskQueueMaxLength +
							"\t Current task : "+( m_currentTask != null ? m_currentTask.ToString() : null ) +
							"\t status : " + m_api.busy);
			}

			//The callbacks are always done at the beginning of the frame. This way we know which events call us back
			//and that we don't get exceptions due to simultaneous access to the system storage.
			ExecuteAndClearCallbacks();

			// Clearing the flag lets ExecuteNextTask start one task this frame; while a task is
			// still running, nothing starts until its completion callback clears m_currentTask.
			m_taskExecutedThisUpdate = false;
			if ( m_currentTask == null )
			{
				ExecuteNextTask();
			}
		}

		// onRefreshComplete is executed in the next frame!
		public void Refresh( RefresComplete onRefreshComplete = null )
		{
			// Every operation has the same shape: the outer lambda is the queued task, and the
			// inner lambda is the backend's completion callback, which queues the user callback
			// for the next Update and then clears the current task so the next task can start.
			EnqueueTask( () => {
				m_api.ApplyChanges( ( StorageResult result ) => {
					if ( onRefreshComplete != null )
					{
						EnqueueCallback( () => {
							onRefreshComplete( new RefreshResult( result.type, result.info ) );
						} );
					}

					// Without this call, m_currentTask stays set and no later task ever starts.
					SetCurrentTaskToComplete();
				} );
			} );
		}

		// onLoadComplete is executed in the next frame!
		public void LoadBytes( User user, string name, LoadComplete<byte[]> onLoadComplete = null )
		{
			EnqueueTask( () => {
				m_api.LoadBytes( user, name, ( StorageDataResult<byte[]> result ) => {
					if ( onLoadComplete != null )
					{
						EnqueueCallback( () => {
							onLoadComplete( new LoadResult<byte[]>( result.type, result.data, result.info ) );
						} );
					}

					SetCurrentTaskToComplete();
				} );
			} );
		}

		// onSaveComplete is executed in the next frame!
		public void SaveBytes( User user, string name, byte[] data, SaveComplete onSaveComplete = null )
		{
			EnqueueTask( () => {
				m_api.SaveBytes( user, name, data, ( StorageDataResult<byte[]> result ) => {
					if ( onSaveComplete != null )
					{
						EnqueueCallback( () => {
							onSaveComplete( new SaveResult( result.type, result.info ) );
						} );
					}

					SetCurrentTaskToComplete();
				} );
			} );
		}

		// onLoadComplete is executed in the next frame!
		public void LoadString( User user, string name, LoadComplete<string> onLoadComplete = null )
		{
			EnqueueTask( () => {
				m_api.LoadString( user, name, ( StorageStringResult result ) => {
					if ( onLoadComplete != null )
					{
						EnqueueCallback( () => {
							onLoadComplete( new LoadResult<string>( result.type, result.data, result.info ) );
						} );
					}

					SetCurrentTaskToComplete();
				} );
			} );
		}

		// onSaveComplete is executed in the next frame!
		public void SaveString( User user, string name, string data, SaveComplete onSaveComplete = null )
		{
			EnqueueTask( () => {
				m_api.SaveString( user, name, data, ( StorageStringResult result ) => {
					if( onSaveComplete != null )
					{
						EnqueueCallback( () => {
							onSaveComplete( new SaveResult( result.type, result.info ) );
						} );
					}

					SetCurrentTaskToComplete();
				} );
			} );
		}

		// onLoadComplete is executed in the next frame!
		public void LoadSerializable<T>( User user, string name, LoadComplete<T> onLoadComplete = null ) where T : class, new()
		{
			// Built on LoadString, so the JSON is parsed inside LoadString's callback, which
			// already runs from the callback queue in Update; the typed callback is queued again
			// and, because ExecuteAndClearCallbacks drains until the queue is empty, still runs in
			// that same pass.
			LoadString( user, name, ( LoadResult<string> result ) => {
				if ( Debug.isDebugBuild && result.type == StorageResult.Type.Loaded )
				{
					DebugLogSaveData( "Loaded serializable object ", name, result.data );
				}

				if ( onLoadComplete != null )
				{
					// data stays null when the load did not succeed or parsing threw, while the
					// result keeps the original type, so a Loaded result can carry null data.
					T data = null;
					if ( result.type == StorageResult.Type.Loaded )
					{
						try
						{
							data = JsonUtility.FromJson<T>( result.data );
						}
						catch
						{
							Debug.LogWarning( "Deserialization of serializable " + name + " failed." );
						}
					}

					EnqueueCallback( () => {
						onLoadComplete( new LoadResult<T>( result.type, data, result.info ) );
					} );
				}
			 } );
		}

		// onLoadComplete is executed in the next frame!
		public void LoadSerializableOverwrite<T>( User user, string name, T objectToOverwrite, LoadComplete<T> onLoadComplete = null )
		{
			// Fills the given object in place instead of creating a new one; the callback receives
			// that same object even when nothing was loaded.
			LoadString( user, name, ( LoadResult<string> result ) => {
				if ( Debug.isDebugBuild && result.type == StorageResult.Type.Loaded )
				{
					DebugLogSaveData( "Loaded serializable object", name, result.data );
				}

				if( onLoadComplete != null )
				{
					if ( result.type == StorageResult.Type.Loaded )
					{
						try
						{
							JsonUtility.FromJsonOverwrite( result.data, objectToOverwrite );
						}
						catch
						{
							Debug.LogWarning( "Deserialization of serializable " + name + " failed." );
						}
					}

					EnqueueCallback( () => {
						onLoadComplete( new LoadResult<T>( result.type, objectToOverwrite, result.info ) );
					} );
				}
			} );
		}

		// onSaveComplete is executed in the next frame!
		public void SaveSerializable( User user, string name, object data, SaveComplete onSaveComplete = null )
		{
            bool prettyPrint = false;
            prettyPrint = Debug.isDebugBuild;
            // The object is turned into JSON when this method is called, not when the queued task
            // runs, so later changes to data are not saved by this call.
            string dataString = JsonUtility.ToJson(data, prettyPrint);
			SaveString( user, name, dataString, ( SaveResult result ) => {
				if ( Debug.isDebugBuild )
				{
					DebugLogSaveData( "Saved serializable object", name, dataString );
				}

				if ( onSaveComplete != null )
				{
					EnqueueCallback( () => {
						onSaveComplete( new SaveResult( result.type, result.info ) );
					} );
				}
			} );
		}

		// onDeleteComplete is executed in the next frame!
		public void Delete( User user, string name, DeleteComplete onDeleteComplete = null )
		{
			EnqueueTask( () => {
				m_api.Delete( user, name, ( StorageResult result ) => {
					if ( onDeleteComplete != null )
					{
						EnqueueCallback( () => {
							DeleteResult deleteResult = new DeleteResult( result.type, result.info );
							onDeleteComplete( deleteResult );
						} );
					}

					SetCurrentTaskToComplete();
				} );
			} );
		}

		// Enqueue an external storage related task.
		// Ensures that the task will run after any tasks enqueued before.
		// And that the next task will run after this task completes, whether it
		// is used inside this StorageManager class or not.
		public void EnqueueExternalTask(Action action)
		{
			// The current task is cleared as soon as action returns, so only work done
			// synchronously inside action is kept apart from the next task.
			EnqueueTask( () => {
				action();

				SetCurrentTaskToComplete();
			} );
		}

		#endregion

		#region Private methods

		private void EnqueueTask( Action action )
		{
			m_tasks.Enqueue( action );
			// Starts the task at once when nothing is running, subject to ExecuteNextTask's
			// per-Update and busy checks; otherwise a later Update picks it up.
			if( m_currentTask == null )
			{
				ExecuteNextTask();
			}
		}

		private void SetCurrentTaskToComplete()
		{
			m_currentTask = null;
		}

		private void ExecuteNextTask()
		{
			if ( m_taskExecutedThisUpdate )
				return;

			if ( m_tasks.Count == 0 )
			{
				m_currentTask = null;
				return;
			}

			// While the backend reports busy, the task stays queued and m_currentTask stays null,
			// so the next Update retries.
			if(m_api.busy )
            {
                return;
            }

            // The flag is set before the task is invoked, so a backend that completes
            // synchronously and is followed by another EnqueueTask cannot start a second task
            // before the next Update.
            m_currentTask = m_tasks.Dequeue();
			m_taskExecutedThisUpdate = true;
			m_currentTask();
		}

		private void EnqueueCallback(Action action)
		{
			m_callbacks.Enqueue( action );
		}

		private void ExecuteAndClearCallbacks()
		{
			while ( m_callbacks.Count > 0 )
			{
				Action action = m_callbacks.Dequeue();
				action();
			}
		}

		private static void DebugLogSaveData( string text, string name, string data )
		{
			Debug.Log( text + " " + name + "\nJSON:\n" + data);
		}
		#endregion

		#region Private properties

		private StandaloneStorage m_api;
		private ListQueue<Action> m_tasks;
		/// <summary>
		/// Null means no task is running; it is set when a task is dequeued and cleared by that
		/// task's completion callback.
		/// </summary>
		private Action m_currentTask;
		private ListQueue<Action> m_callbacks;

		//store if a task was executed in this update or not
		private bool m_taskExecutedThisUpdate = false;

		private int m_debugTaskQueueMaxLength = 0;

		private MonoBehaviour m_coroutineStarter;

		#endregion
	}
}
