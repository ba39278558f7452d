using System;
using System.Collections.Generic;

namespace Sellaren
{
	/// <summary>
	/// A dictionary marked for Unity's serializer; subclasses fix the key and value types.
	/// </summary>
	[Serializable]
	public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
	{
	}
}
