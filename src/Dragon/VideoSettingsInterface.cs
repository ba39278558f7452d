using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Applies the player's video settings to the display and the quality settings, and lists the
	/// display modes the options menu can offer.
	/// </summary>
	public static class VideoSettingsInterface
	{
		/// <summary>
		/// The display modes of the screen, lowest first, as the screen lists them.
		/// </summary>
		public static List<ResolutionInfo> GetAvailableResolutions()
		{
			List<ResolutionInfo> resolutions = new List<ResolutionInfo>();

			Resolution[] displayModes = Screen.resolutions;

			for (int i = 0; i < displayModes.Length; i++)
			{
				ResolutionInfo info = new ResolutionInfo();
				info.width = displayModes[i].width;
				info.height = displayModes[i].height;
				info.refreshRate = displayModes[i].refreshRate;
				resolutions.Add(info);
			}

			return resolutions;
		}

		/// <summary>
		/// Index of the resolution in GetAvailableResolutions, or -1 when the screen does not offer it.
		/// </summary>
		public static int GetResolutionIndex(ResolutionInfo resolutionInfo)
		{
			return GetAvailableResolutions().IndexOf(resolutionInfo);
		}

		public static void SetVSync(bool vSync)
		{
			QualitySettings.vSyncCount = vSync ? 1 : 0;
		}

		/// <summary>
		/// A resolution the screen does not offer, such as one saved on another display, falls back
		/// to the current display mode.
		/// </summary>
		public static void SetResolution(ResolutionInfo resolution, bool fullScreen)
		{
			Resolution mode = Screen.currentResolution;

			if (GetResolutionIndex(resolution) < 0)
			{
				Debug.LogWarning(string.Format("Resolution {0} is not available on this display; keeping the current resolution.", Describe(resolution)));
			}
			else
			{
				mode.width = resolution.width;
				mode.height = resolution.height;
				mode.refreshRate = resolution.refreshRate;
			}

			Screen.SetResolution(mode.width, mode.height, fullScreen, mode.refreshRate);
		}

		public static void SetAntiAliasing(bool antiAliasing)
		{
			QualitySettings.antiAliasing = antiAliasing ? 2 : 0;
		}

		public static void SetShadowQuality(ShadowQuality shadowQuality)
		{
			QualitySettings.shadows = shadowQuality;
		}

		/// <summary>
		/// Texture quality counts mip levels dropped: 0 is full resolution, each step halves it.
		/// Negative values are clamped to full resolution.
		/// </summary>
		public static void SetTextureQuality(int textureQuality)
		{
			QualitySettings.masterTextureLimit = Mathf.Max(0, textureQuality);
		}

		private static string Describe(ResolutionInfo resolution)
		{
			return resolution == null ? "none" : string.Format("{0}x{1}@{2}", resolution.width, resolution.height, resolution.refreshRate);
		}
	}
}
