/*
 * Self-typed base for data saved whole through a StorageManager, whose subclass fields are written
 * and overwritten in place. Init sets the user and clears the cache; Load then takes one of three
 * paths, a JSON cache when enabled and filled, the storage manager when there is a user, or the
 * current field values when there is none, and each ends in HandleOnLoadComplete, which marks the
 * object loaded and upgrades older saved versions. Save stamps the current version, refreshes the
 * cache and stores the object, while DeleteSaved clears the cache so the next Load goes back to
 * storage.
 */
using UnityEngine;

namespace Sellaren
{
	public abstract class Storable<MyType> : System.IDisposable where MyType : Storable<MyType>
	{
		public delegate void DeleteSavedComplete(StorageResult result);
		public delegate void LoadComplete(StorageResult result);
		public delegate void LoadCompleteHandler();
		public delegate void SaveComplete(StorageResult result);
		public delegate void BeforeSaveHandler();

		public bool isLoaded { get; protected set; }
		public string DataName { get { return m_dataName; } }
		/// <summary>
		/// Compared on each load with savedVersion, the version stored with the data.
		/// </summary>
		protected virtual int version { get { return 1; } }
		public event LoadCompleteHandler OnLoadComplete;
		public event BeforeSaveHandler OnBeforeSave;

		[ReadOnly]
		[SerializeField]
		private int savedVersion = 0;

		protected StorageManager m_storageManager;
		protected User m_user;
		protected string m_dataName;

		private bool m_cacheEnabled;
		/// <summary>
		/// JSON copy of this object from the last load or save, read by Load when caching is on;
		/// null sends the next load to storage.
		/// </summary>
		private string m_cache;

		public Storable(string dataName, StorageManager storageManager, bool cacheEnabled)
		{
			m_dataName = dataName;
			m_storageManager = storageManager;
			m_cacheEnabled = cacheEnabled;
			isLoaded = false;
		}

		public void Init(User user)
		{
			m_user = user;
			m_cache = null;
		}

		public virtual void Dispose()
		{

		}

		public virtual void Load(LoadComplete onLoadCompleteCallback = null)
		{
			isLoaded = false;

			if (m_cacheEnabled && !string.IsNullOrEmpty(m_cache))
			{
				m_storageManager.EnqueueExternalTask(delegate ()
				{
					// Built before the overwrite, but it refers to this object, so callers see the
					// cached values.
					StorageManager.LoadResult<MyType> r = new StorageManager.LoadResult<MyType>(StorageResult.Type.Loaded, (MyType)this, "Loaded from cache");
					bool success;
					CopyFromCache(out success);
					if (success)
					{
						HandleOnLoadComplete(r);
						if (onLoadCompleteCallback != null)
							onLoadCompleteCallback(r);
					}
					else
					{
						// Clearing the cache makes the retried Load read from storage instead of
						// retrying the same cache.
						m_cache = null;
						Load(onLoadCompleteCallback);
					}
				});
			}
			else if (m_user != null)
				m_storageManager.LoadSerializableOverwrite(m_user, m_dataName, (MyType)this, delegate (StorageManager.LoadResult<MyType> loadRes)
				{
					// Cache data regardless of storage source
					if (m_cacheEnabled && loadRes.type == StorageResult.Type.Loaded)
					{
						CopyToCache();
					}
					HandleOnLoadComplete(loadRes);
					if (onLoadCompleteCallback != null)
						onLoadCompleteCallback(loadRes);
				});
			else
			{
				m_storageManager.EnqueueExternalTask(delegate ()
				{
					// With no user nothing is read: the fields keep their current values and are
					// reported as Loaded.
					LoadDefault(onLoadCompleteCallback);
				});
			}
		}

		public virtual void LoadDefault(LoadComplete onLoadCompleteCallback = null)
		{
			StorageManager.LoadResult<MyType> r = new StorageManager.LoadResult<MyType>(StorageResult.Type.Loaded, (MyType)this, "Default");
			HandleOnLoadComplete(r);
			if (onLoadCompleteCallback != null)
				onLoadCompleteCallback(r);
		}

		public virtual void Save(SaveComplete onSaveComplete = null)
		{
			// Stamped before OnBeforeSave and the cache copy so both the cache and the stored data
			// carry the current version.
			savedVersion = version;

			if (OnBeforeSave != null)
				OnBeforeSave();

			if (m_cacheEnabled)
			{
				CopyToCache();
			}
			if (m_user != null)
			{
				m_storageManager.SaveSerializable(m_user, m_dataName, this, delegate (StorageManager.SaveResult saveRes)
				{
					if(onSaveComplete != null)
						onSaveComplete(saveRes);
				});
			}
			else
			{
				if (onSaveComplete != null)
				{
					m_storageManager.EnqueueExternalTask(delegate ()
					{
						// With no user nothing is written, yet the caller is told Saved.
						onSaveComplete(new StorageManager.SaveResult(StorageResult.Type.Saved, "Save disabled for the null user."));
					});
				}
			}
		}

		public virtual void DeleteSaved(DeleteSavedComplete onDeleteSavedCompleteCallback = null)
		{
			m_cache = null;
			if (m_user != null)
			{
				m_storageManager.Delete(m_user, m_dataName, delegate (StorageManager.DeleteResult deleteRes)
				{
					if(onDeleteSavedCompleteCallback != null)
						onDeleteSavedCompleteCallback(deleteRes);
				});
			}
			else
			{
				if(onDeleteSavedCompleteCallback != null)
				{
					m_storageManager.EnqueueExternalTask(delegate ()
					{
						onDeleteSavedCompleteCallback(new StorageManager.DeleteResult(StorageResult.Type.Deleted, "Delete disabled for the null user."));
					});
				}
			}
		}

		private void HandleOnLoadComplete(StorageManager.LoadResult<MyType> result)
		{
			// Other result types leave isLoaded false, as Load set it, and raise no
			// OnLoadComplete.
			if (result.type == StorageResult.Type.Loaded)
			{
				isLoaded = true;
				// Data saved at version 1 and loaded by code at version 2 sets savedVersion to 2,
				// then passes 1 to UpdateFromOldSavedVersion.
				if (savedVersion < version)
				{
					int oldSavedVersion = savedVersion;
					savedVersion = version;
					UpdateFromOldSavedVersion(oldSavedVersion);
				}
				else if (savedVersion > version)
				{
					Debug.LogWarning("Loaded " + GetType() + " from saved version " + savedVersion + " which is greater than current version " + version);
				}
				if (OnLoadComplete != null)
					OnLoadComplete();
			}
		}

		protected virtual void UpdateFromOldSavedVersion(int oldSavedVersion)
		{
			if(Debug.isDebugBuild)
				Debug.Log("Updated " + GetType() + " from version " + oldSavedVersion + " to version " + version);
		}

		private void CopyToCache()
		{
			bool exportForEditor = false;
			exportForEditor = Debug.isDebugBuild;

			try
			{
				// Debug builds pretty-print the JSON; on failure the cache is dropped so the next
				// load reads storage.
				m_cache = JsonUtility.ToJson(this, exportForEditor);
			}
			catch (System.Exception e)
			{
				m_cache = null;
				Debug.LogWarning("Storable.CopyToCache: object " + this + " failed to be converted to string by Json for cache. Error: " + e.Message);
			}
		}

		private void CopyFromCache(out bool success)
		{
			try
			{
				JsonUtility.FromJsonOverwrite(m_cache, this);
				success = true;
			}
			catch (System.Exception e)
			{
				success = false;
				Debug.LogWarning("Storable.CopyFromCache: Json conversion from cached failed. Reloading from disk. Error: " + e.Message);
			}
		}
	}
}
