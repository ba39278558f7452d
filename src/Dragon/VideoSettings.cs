using System;
using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Saved display settings of the player.
	/// </summary>
	[Serializable]
	public class VideoSettings
	{
		public ResolutionInfo resolution;
		public bool fullScreen;
		public bool vSync;
		public bool antiAliasing;
		public ShadowQuality shadowQuality;
		public int textureQuality;

		public VideoSettings()
		{
		}

		/// <summary>
		/// Copies every value, including a separate copy of the resolution.
		/// </summary>
		public VideoSettings(VideoSettings other)
		{
			if (other.resolution != null)
			{
				resolution = new ResolutionInfo();
				resolution.width = other.resolution.width;
				resolution.height = other.resolution.height;
				resolution.refreshRate = other.resolution.refreshRate;
			}

			fullScreen = other.fullScreen;
			vSync = other.vSync;
			antiAliasing = other.antiAliasing;
			shadowQuality = other.shadowQuality;
			textureQuality = other.textureQuality;
		}
	}
}
