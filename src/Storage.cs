/*
 * Base for storage back ends: subclasses provide LoadBytes and SaveBytes, and the string methods
 * are built on them by packing each UTF-16 code unit into two bytes. Results carry a type, an info
 * text and, for the data results, the payload.
 */
using UnityEngine;

namespace Sellaren
{
	public class StorageDataResult<T> : StorageResult
	{
		public T data;

		public StorageDataResult(Type parType, T parData) : base(parType)
		{
			data = parData;
		}

		public StorageDataResult(Type parType, T parData, string parInfo) : base(parType, parInfo)
		{
			data = parData;
		}
	}

	public class StorageStringResult : StorageDataResult<string>
	{
		public StorageStringResult(Type parType, string parData) : base(parType, parData)
		{
			data = parData;
		}

		public StorageStringResult(Type parType, string parData, string parInfo) : base(parType, parData, parInfo)
		{
			data = parData;
		}
	}

	public abstract class Storage : System.IDisposable
	{
		public delegate void ApplyChangesComplete(StorageResult result);
		public delegate void DeleteComplete(StorageResult result);

		public delegate void LoadBytesComplete(StorageDataResult<byte[]> result);
		public delegate void LoadStringComplete(StorageStringResult result);

		public delegate void SaveBytesComplete(StorageDataResult<byte[]> result);
		public delegate void SaveStringComplete(StorageStringResult result);

		protected MonoBehaviour m_coroutineStarter;

		public Storage(MonoBehaviour coroutineStarter)
		{
			m_coroutineStarter = coroutineStarter;
		}

		public virtual void Dispose()
		{

		}

		public virtual void LoadString(User user, string bufferName, LoadStringComplete onLoadComplete = null)
		{
			LoadBytes(user, bufferName, delegate (StorageDataResult<byte[]> bytesResult)
			{
				if (onLoadComplete != null)
				{
					// Only a Loaded result is decoded; other types pass through with an empty
					// string and the byte result's info.
					string d = bytesResult.type == StorageResult.Type.Loaded ? BytesToString(bytesResult.data) : string.Empty;
					StorageStringResult stringResult = new StorageStringResult(bytesResult.type, d, bytesResult.info);

					onLoadComplete(stringResult);
				}
			});
		}

		public virtual void SaveString(User user, string bufferName, string parString, SaveStringComplete onSaveComplete = null)
		{
			byte[] data = StringToBytes(parString);
			SaveBytes(user, bufferName, data, delegate (StorageDataResult<byte[]> bytesResult)
			{
				if (onSaveComplete != null)
				{
					// The string result carries the caller's string, not the bytes that were
					// written.
					StorageStringResult stringResult = new StorageStringResult(bytesResult.type, parString, bytesResult.info);
					onSaveComplete(stringResult);
				}
			});
		}

		private static byte[] StringToBytes(string str)
		{
			// Copies raw UTF-16 code units, two bytes each, so "ab" becomes 4 bytes.
			byte[] bytes = new byte[str.Length * sizeof(char)];
			System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
			return bytes;
		}

		private static string BytesToString(byte[] bytes)
		{
			// Expects an even byte count, as StringToBytes produces; 4 bytes give 2 chars.
			char[] chars = new char[bytes.Length / sizeof(char)];
			System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
			return new string(chars);
		}

		public abstract void LoadBytes(User user, string bufferName, LoadBytesComplete onLoadComplete = null);
		public abstract void SaveBytes(User user, string bufferName, byte[] data, SaveBytesComplete onSaveComplete = null);
	}
}
