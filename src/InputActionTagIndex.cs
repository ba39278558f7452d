using System;

namespace Sellaren
{
	/// <summary>
	/// A serialized reference to an input action by its Rewired id.
	/// </summary>
	[Serializable]
	public struct InputActionTagIndex : IEquatable<InputActionTagIndex>
	{
		public int ID;

		public InputActionTagIndex(int id)
		{
			ID = id;
		}

		public static implicit operator int(InputActionTagIndex tagIndex)
		{
			return tagIndex.ID;
		}

		public bool Equals(InputActionTagIndex other)
		{
			return ID == other.ID;
		}

		public override bool Equals(object obj)
		{
			return obj is InputActionTagIndex && Equals((InputActionTagIndex)obj);
		}

		public override int GetHashCode()
		{
			return ID;
		}
	}
}
