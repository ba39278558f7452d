using UnityEngine;

namespace Sellaren
{
	/// <summary>
	/// Base of the game's data assets.
	/// </summary>
	public class CXScriptableObject : ScriptableObject
	{
	}
}
