using System;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Cannot use a dictionary because JSON serialisation cannot serialise it.
	/// </summary>
	[Serializable]
	public struct MapRegionStorage
	{
		/// <summary>
		/// Saved record of a region per scene, kept in a list of structs because a dictionary
		/// cannot be JSON-serialised.
		/// </summary>
		public string regionName;
        public SceneLoader.Scene scene;


		public override string ToString()
		{
			return scene + " - " + regionName;
		}
	}
}
