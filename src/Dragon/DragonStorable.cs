namespace Sellaren.Dragon
{
	/// <summary>
	/// Storable data of the dragon game. Failed loads and saves are reported to the player through
	/// system dialogs; a corrupted save can be deleted and replaced by defaults.
	/// </summary>
	public abstract class DragonStorable<T> : Storable<T> where T : DragonStorable<T>
	{
		[System.Serializable]
		public class DialogParam
		{
			public string titleTextId = "TID_UI_WARNING";
			public string loadCorruptedTextId;
			public string saveCorruptedTextId;
			public string saveNoSpaceTextId;
		}

		[System.NonSerialized]
		protected DialogParam m_dialogParam;

		[System.NonSerialized]
		private bool m_corruptedDataDeletionEnabled;

		[System.NonSerialized]
		private SystemDialogManager m_systemDialogManager;

		public DragonStorable(string dataName, StorageManager storageManager, bool corruptedDataDeletionEnabled, SystemDialogManager systemDialogManager = null, DialogParam dialogParam = null)
			: base(dataName, storageManager, true)
		{
			m_corruptedDataDeletionEnabled = corruptedDataDeletionEnabled;
			m_systemDialogManager = systemDialogManager;
			m_dialogParam = dialogParam != null ? dialogParam : new DialogParam();
		}

		public override void Load(LoadComplete onLoadCompleteCallback = null)
		{
			base.Load(delegate (StorageResult result)
			{
				if (result.type == StorageResult.Type.LoadError)
				{
					HandleLoadError(result, onLoadCompleteCallback);
				}
				else if (onLoadCompleteCallback != null)
				{
					onLoadCompleteCallback(result);
				}
			});
		}

		public override void Save(SaveComplete onSaveComplete = null)
		{
			base.Save(delegate (StorageResult result)
			{
				string bodyTextId = null;
				if (result.type == StorageResult.Type.SaveCorrupted)
				{
					bodyTextId = m_dialogParam.saveCorruptedTextId;
				}
				else if (result.type == StorageResult.Type.SaveNoSpace)
				{
					bodyTextId = m_dialogParam.saveNoSpaceTextId;
				}

				if (bodyTextId != null && m_systemDialogManager != null)
				{
					// The caller hears of the failure only after the player has closed the dialog.
					m_systemDialogManager.OpenOkDialog(m_dialogParam.titleTextId, bodyTextId, delegate ()
					{
						if (onSaveComplete != null)
						{
							onSaveComplete(result);
						}
					});
				}
				else if (onSaveComplete != null)
				{
					onSaveComplete(result);
				}
			});
		}

		/// <summary>
		/// With deletion enabled the corrupted data is deleted and defaults are loaded in its
		/// place; the caller still receives the original error.
		/// </summary>
		private void HandleLoadError(StorageResult result, LoadComplete onLoadCompleteCallback)
		{
			UnityEngine.Debug.LogWarning(GetType().Name + " load failed: " + result.info);

			if (!m_corruptedDataDeletionEnabled)
			{
				if (onLoadCompleteCallback != null)
				{
					onLoadCompleteCallback(result);
				}
				return;
			}

			DeleteSavedComplete onDeleted = delegate (StorageResult deleteResult)
			{
				LoadDefault(delegate (StorageResult defaultResult)
				{
					if (onLoadCompleteCallback != null)
					{
						onLoadCompleteCallback(result);
					}
				});
			};

			if (m_systemDialogManager != null)
			{
				m_systemDialogManager.OpenOkDialog(m_dialogParam.titleTextId, m_dialogParam.loadCorruptedTextId, delegate ()
				{
					DeleteSaved(onDeleted);
				});
			}
			else
			{
				DeleteSaved(onDeleted);
			}
		}
	}
}
