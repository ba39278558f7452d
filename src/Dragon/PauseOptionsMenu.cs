using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Options page of the pause menu: one slider per volume channel, written to the player's
	/// settings and the mixer as it moves and saved when the page closes.
	/// </summary>
	public class PauseOptionsMenu : FrontendMenuOptionsList
	{
		[SerializeField]
		private FrontendMenuOption m_sliderPrefab = null;
		[SerializeField]
		private string m_musicTextID = "TID_UI_OPTIONS_MUSIC";
		[SerializeField]
		private string m_sfxTextID = "TID_UI_OPTIONS_SFX";
		[SerializeField]
		private string m_voTextID = "TID_UI_OPTIONS_VO";

		protected override void BuildOptionsList()
		{
			base.BuildOptionsList();

			if (m_sliderPrefab == null || GlobalAccessor.PlayerConfig == null)
			{
				return;
			}

			AddVolumeSlider(m_musicTextID, VolumeTypes.Music);
			AddVolumeSlider(m_sfxTextID, VolumeTypes.SFX);
			AddVolumeSlider(m_voTextID, VolumeTypes.VO);
		}

		private void AddVolumeSlider(string textID, VolumeTypes volumeType)
		{
			float volume = GlobalAccessor.PlayerConfig.GetAudioVolume(volumeType);
			AddSliderOption(m_sliderPrefab, textID, delegate(float value)
			{
				GlobalAccessor.PlayerConfig.SetAudioVolume(volumeType, value);
				MixerEvents.SetVolume(volumeType, value);
			}, delegate(bool active) { }, volume);
		}

		protected override void OnClosingMenu()
		{
			base.OnClosingMenu();

			if (GlobalAccessor.PlayerConfig != null)
			{
				GlobalAccessor.PlayerConfig.Save();
			}
		}
	}
}
