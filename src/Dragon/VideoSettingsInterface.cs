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
		private static ResolutionInfo s_resolution = null;
		private static bool s_fullScreen = true;
		private static bool s_antiAliasing = true;
		private static ShadowQuality s_shadowQuality = ShadowQuality.All;
		private static int s_textureQuality = 0;

		/// <summary>
		/// The display modes of the screen, lowest first, each listed once.
		/// </summary>
		public static List<ResolutionInfo> GetAvailableResolutions()
		{
			List<ResolutionInfo> resolutions = new List<ResolutionInfo>();

			Resolution[] displayModes = new Resolution[] { Screen.currentResolution };

			for (int i = 0; i < displayModes.Length; i++)
			{
				ResolutionInfo info = new ResolutionInfo();
				info.width = displayModes[i].width;
				info.height = displayModes[i].height;
				info.refreshRate = displayModes[i].refreshRate;

				if (GetResolutionIndex(resolutions, info) < 0)
				{
					resolutions.Add(info);
				}
			}

			resolutions.Sort((a, b) => a.width != b.width ? a.width.CompareTo(b.width) : a.height != b.height ? a.height.CompareTo(b.height) : a.refreshRate.CompareTo(b.refreshRate));

			return resolutions;
		}

		/// <summary>
		/// Index of the resolution in GetAvailableResolutions, or -1 when the screen does not offer it.
		/// </summary>
		public static int GetResolutionIndex(ResolutionInfo resolutionInfo)
		{
			return GetResolutionIndex(GetAvailableResolutions(), resolutionInfo);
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
			List<ResolutionInfo> resolutions = GetAvailableResolutions();
			int index = GetResolutionIndex(resolutions, resolution);

			if (index < 0)
			{
				Debug.LogWarning(string.Format("Resolution {0} is not available on this display; keeping the current resolution.", Describe(resolution)));

				ResolutionInfo current = new ResolutionInfo();
				current.width = Screen.currentResolution.width;
				current.height = Screen.currentResolution.height;
				current.refreshRate = Screen.currentResolution.refreshRate;
				s_resolution = current;
			}
			else
			{
				s_resolution = resolutions[index];
			}

			s_fullScreen = fullScreen;
		}

		public static void SetAntiAliasing(bool antiAliasing)
		{
			s_antiAliasing = antiAliasing;
		}

		public static void SetShadowQuality(ShadowQuality shadowQuality)
		{
			s_shadowQuality = shadowQuality;
		}

		/// <summary>
		/// Texture quality counts mip levels dropped: 0 is full resolution, each step halves it.
		/// Negative values are clamped to full resolution.
		/// </summary>
		public static void SetTextureQuality(int textureQuality)
		{
			s_textureQuality = Mathf.Max(0, textureQuality);
		}

		private static int GetResolutionIndex(List<ResolutionInfo> resolutions, ResolutionInfo resolutionInfo)
		{
			for (int i = 0; i < resolutions.Count; i++)
			{
				if (resolutions[i] == resolutionInfo)
				{
					return i;
				}
			}

			return -1;
		}

		private static string Describe(ResolutionInfo resolution)
		{
			return resolution == null ? "none" : string.Format("{0}x{1}@{2}", resolution.width, resolution.height, resolution.refreshRate);
		}
	}
}
