/*
 * Keeps each buffer as a file named after it with a .dat extension in the persistent data folder,
 * and ignores the user argument. Each operation does its file work at once, turns the outcome or
 * any caught exception into a result, and hands it to the caller's callback through a coroutine on
 * the object given to the constructor. Strings are written as text and bytes as raw data, so a
 * buffer should be read back with the same kind of call that wrote it.
 */
using System.Collections;
using System.IO;
using System;
using UnityEngine;

namespace Sellaren
{
	public class StandaloneStorage : Storage
	{
		private static string dataFolderPath = Application.persistentDataPath;

		public StandaloneStorage(MonoBehaviour coroutineStarter) : base(coroutineStarter)
		{
		}

		public bool busy
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Overrides the base conversion: the file is read as text rather than as UTF-16 code units
		/// packed into bytes.
		/// </summary>
		public override void LoadString(User user, string bufferName, LoadStringComplete onLoadComplete = null)
		{
			string filePath = GetFilePath(bufferName);

			StorageStringResult result;
			if (File.Exists(filePath))
			{
				try
				{
					string fileData = File.ReadAllText(filePath);
					result = new StorageStringResult(StorageResult.Type.Loaded, fileData, "Loaded " + filePath);
				}
				catch (Exception e)
				{
					result = new StorageStringResult(StorageResult.Type.LoadError, string.Empty, "Load failed " + filePath + " System error: " + e.Message);
				}
			}
			else
			{
				// A missing file is not treated as an error: it reports LoadNotFound with an empty
				// string.
				result = new StorageStringResult(StorageResult.Type.LoadNotFound, string.Empty, "Load not found " + filePath);
			}
			ExecuteCallback(delegate { if (onLoadComplete != null) onLoadComplete(result); });
		}

		public override void SaveString(User user, string bufferName, string parString, SaveStringComplete onSaveComplete = null)
		{
			string filePath = GetFilePath(bufferName);
			// Creating the folder runs before the try, so an exception there reaches the caller
			// and no callback is made.
			CheckAndFixFileRequirements(filePath);

			StorageStringResult result;
			try
			{
				File.WriteAllText(filePath, parString);
				result = new StorageStringResult(StorageResult.Type.Saved, parString, "Saved " + filePath);
			}
			catch (Exception e)
			{
				// A failed write still returns the data the caller passed in, with the system
				// message in the info.
				result = new StorageStringResult(StorageResult.Type.SaveCorrupted, parString, "Save failed " + filePath + " System error: " + e.Message);
			}
			ExecuteCallback(delegate { if (onSaveComplete != null) onSaveComplete(result); });
		}

		public override void LoadBytes(User user, string bufferName, LoadBytesComplete onLoadComplete = null)
		{
			string filePath = GetFilePath(bufferName);

			StorageDataResult<byte[]> result;
			if (File.Exists(filePath))
			{
				try
				{
					byte[] fileData = File.ReadAllBytes(filePath);
					result = new StorageDataResult<byte[]>(StorageResult.Type.Loaded, fileData, "Loaded " + filePath);
				}
				catch (Exception e)
				{
					result = new StorageDataResult<byte[]>(StorageResult.Type.LoadError, null, "Load failed " + filePath + " System error: " + e.Message);
				}
			}
			else
			{
				// A missing file reports LoadNotFound with null data.
				result = new StorageDataResult<byte[]>(StorageResult.Type.LoadNotFound, null, "Load not found " + filePath);
			}
			ExecuteCallback(delegate { if (onLoadComplete != null) onLoadComplete(result); });
		}

		public override void SaveBytes(User user, string bufferName, byte[] data, SaveBytesComplete onSaveComplete = null)
		{
			string filePath = GetFilePath(bufferName);
			CheckAndFixFileRequirements(filePath);

			StorageDataResult<byte[]> result;
			try
			{
				File.WriteAllBytes(filePath, data);
				result = new StorageDataResult<byte[]>(StorageResult.Type.Saved, data, "Saved " + filePath);
			}
			catch (Exception e)
			{
				result = new StorageDataResult<byte[]>(StorageResult.Type.SaveCorrupted, data, "Save failed " + filePath + " System error: " + e.Message);
			}
			ExecuteCallback(delegate { if (onSaveComplete != null) onSaveComplete(result); });
		}

		public void Delete(User user, string bufferName, DeleteComplete onDeleteComplete = null)
		{
			string filePath = GetFilePath(bufferName);
			StorageResult result;
			try
			{
				if (File.Exists(filePath))
				{
					File.Delete(filePath);
					result = new StorageResult(StorageResult.Type.Deleted, "Deleted " + filePath);
				}
				else
				{
					result = new StorageResult(StorageResult.Type.DeleteNotFound, "Delete not found " + filePath);
				}
			}
			catch (Exception e)
			{
				result = new StorageResult(StorageResult.Type.DeleteError, "Delete failed " + filePath + " System error: " + e.Message);
			}
			ExecuteCallback(delegate() { if (onDeleteComplete != null) onDeleteComplete(result); });
		}

		public void ApplyChanges(ApplyChangesComplete onApplyChangesComplete = null)
		{
			// Writes have already reached the disk, so applying changes only reports
			// ChangesApplied.
			ExecuteCallback(delegate () { if (onApplyChangesComplete != null) onApplyChangesComplete(new StorageResult(StorageResult.Type.ChangesApplied)); });
		}

		private string GetFilePath(string fileName)
		{
			// A buffer named settings maps to settings.dat in the persistent data folder.
			return Path.Combine(dataFolderPath, fileName + ".dat");
		}

		private static void CheckAndFixFileRequirements(string fileAbsolutePath)
		{
			string dataFolder = Path.GetDirectoryName(fileAbsolutePath);
			if (!Directory.Exists(dataFolder))
				Directory.CreateDirectory(dataFolder);
		}

		private delegate void Callback();

		private void ExecuteCallback(Callback callback)
		{
			m_coroutineStarter.StartCoroutine(ExecuteCallback_Coroutine(callback));
		}

		/// <summary>
		/// No yield comes before the callback, so under Unity's StartCoroutine it runs during the
		/// ExecuteCallback call, before the calling method returns.
		/// </summary>
		static IEnumerator ExecuteCallback_Coroutine(Callback callback)
		{
			if (callback == null)
				yield break;

			callback();
		}
	}
}
