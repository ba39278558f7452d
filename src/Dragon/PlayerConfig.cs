/*
 * Persists the player's video, audio, camera and rumble settings through the DragonStorable base,
 * under the storage name "settings". InitValues fills every setting with defaults and runs at
 * construction, so the settings objects exist before any load. After loading, OnConfigLoaded
 * pushes the stored values into VideoSettingsInterface, MixerEvents and the input manager, then
 * raises OnPlayerConfigInitialized. The getters and setters only read or replace the stored
 * fields. Video and audio changes reach the engine on the next apply pass, while the camera
 * setters also notify the camera controller straight away.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Rewired;

namespace Sellaren.Dragon
{
/// <summary>
/// Resolution value with equality by content, so two separate instances describing the same mode
/// compare equal.
/// </summary>
[Serializable]
public class ResolutionInfo : IEquatable<ResolutionInfo>
{
    public int width;
    public int height;
    public int refreshRate;

    #region IEquatable implementation

    /// <summary>
    /// All three fields must match, so 1920x1080 at 60 Hz and 1920x1080 at 59 Hz are unequal; a
    /// null argument is never equal.
    /// </summary>
    public bool Equals (ResolutionInfo other)
    {
        if (ReferenceEquals(other, null))
        {
            return false;
        }

        return this.width == other.width && this.height == other.height && this.refreshRate == other.refreshRate;
    }

    public static bool operator ==(ResolutionInfo res1, ResolutionInfo res2)
    {
        // The reference check makes two nulls equal; a null left side with a non-null right side
        // then returns false, and a null right side is handled by Equals.
        if (ReferenceEquals(res1, res2))
        {
            return true;
        }

        if (ReferenceEquals(res1, null))
        {
            return false;
        }

        return res1.Equals(res2);
    }

    public static bool operator !=(ResolutionInfo res1, ResolutionInfo res2)
    {
        return !(res1 == res2);
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        // The as-cast yields null for objects that are not a ResolutionInfo, which the overloaded
        // == below rejects.
        ResolutionInfo other = obj as ResolutionInfo;
        if (other == null)
        {
            return false;
        }

        return this.Equals(other);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    #endregion
}

/// <summary>
/// Normalised volumes in 0 to 1; Range only limits the inspector slider and does not clamp values
/// assigned in code.
/// </summary>
[Serializable]
public class AudioSettings
{
	[Range(0.0f, 1.0f)]
	public float musicAudioVolume = 1.0f;
	[Range(0.0f, 1.0f)]
	public float sfxAudioVolume = 1.0f;
    [Range(0.0f, 1.0f)]
    public float voAudioVolume = 1.0f;
}

[Serializable]
public class PlayerConfig : DragonStorable<PlayerConfig>
{    
    #region Data
	[SerializeField]
	private VideoSettings m_videoSettings;
	[SerializeField]
	private AudioSettings m_audioSettings;
	[SerializeField][Range(0.0f, 1.0f)]
	private float m_cameraSensitivity = 0.5f;
	[SerializeField]
	private bool m_invertCameraControls = false;

    /// <summary>
    /// Public so it is serialised with the settings; InitValues resets it to true.
    /// </summary>
    public bool rumbleActive = true;

    /// <summary>
    /// Runtime-only flag, excluded from serialisation so a saved file never claims the config has
    /// been applied.
    /// </summary>
    [NonSerialized]
    public bool isInitialized = false;
    #endregion

    #region Config
    /// <summary>
    /// The storage name is handed to the base; the three text IDs are placed in the base dialog
    /// parameters for corrupt-data and out-of-space dialogs.
    /// </summary>
    private const string DATA_NAME = "settings";
    private const string LOAD_CORRUPTED_TEXT_ID = "TID_CorruptData_SaveDelete";
    private const string SAVE_CORRUPTED_TEXT_ID = "TID_CorruptData_Progress";
    private const string SAVE_NO_SPACE_TEXT_ID = "TID_SaveSpace_Settings";

    /// <summary>
    /// Reported to the base as the current save format; UpdateFromOldSavedVersion adds nothing
    /// beyond the base handling.
    /// </summary>
    protected override int version
    {
        get { return 1; }
    }
    #endregion

    #region Events
    public delegate void PlayerConfigInitializedHandler();
    public event PlayerConfigInitializedHandler OnPlayerConfigInitialized;
    #endregion


    #region Constructor
    public PlayerConfig(StorageManager storageManager, bool corruptedDataDeletionEnabled, SystemDialogManager systemDialogManager = null) : base(DATA_NAME, storageManager, corruptedDataDeletionEnabled, systemDialogManager)
    {
        this.m_dialogParam.loadCorruptedTextId = PlayerConfig.LOAD_CORRUPTED_TEXT_ID;
		this.m_dialogParam.saveCorruptedTextId = PlayerConfig.SAVE_CORRUPTED_TEXT_ID;
		this.m_dialogParam.saveNoSpaceTextId = PlayerConfig.SAVE_NO_SPACE_TEXT_ID;
        
		if(Debug.isDebugBuild)
			Debug.Log("PlayerConfig::Construction");

		// Without this, the Apply methods would dereference null video and audio settings if
		// called before a load replaced them.
		this.InitValues();
    }
    #endregion


	#region Public Static Methods
	public static PlayerConfig GetDefaultData() 
    {
        // Built with no storage manager and with corrupted-data deletion off, so this instance
        // only serves default values.
        PlayerConfig playerConfig = new PlayerConfig(null, false);
		playerConfig.LoadDefault();

        return playerConfig;
    }
    #endregion


    #region Misc/Helper
    protected override void UpdateFromOldSavedVersion(int oldSavedVersion)
    {
        base.UpdateFromOldSavedVersion(oldSavedVersion);
    }

    public override void LoadDefault(LoadComplete onLoadCompleteCallback = null)
    {
        // Fields are reset before the base default-load runs, so the base works on fresh defaults.
        this.InitValues();
        base.LoadDefault(onLoadCompleteCallback);
    }

    /// <summary>
    /// Clears the flag and then re-applies every setting, so calling this again after a reload
    /// re-pushes values and fires the event again.
    /// </summary>
    public void OnConfigLoaded()
    {
        isInitialized = false;
        TryNotifyConfigInitialized();
    }

    private void TryNotifyConfigInitialized()
    {
        // The flag is set before applying, so handlers run by the event already see the config as
        // initialised.
        isInitialized = true;
        ApplyVideoSettings();
        ApplyAudioSettings();
        ApplyCameraSettings();

        if (OnPlayerConfigInitialized != null && isInitialized)
        {
            OnPlayerConfigInitialized();
        }
    }

    private void InitVideoSettings()
    {
        // InitValues resets every setting, not just the video ones, before everything is applied.
        if (m_videoSettings == null)
        {
            InitValues();
        }
        TryNotifyConfigInitialized();
    }

    private void ApplyVideoSettings()
    {
        VideoSettingsInterface.SetVSync(m_videoSettings.vSync);
        // Resolution and the full-screen flag are applied together in one call.
        VideoSettingsInterface.SetResolution(m_videoSettings.resolution, m_videoSettings.fullScreen);
        VideoSettingsInterface.SetAntiAliasing(m_videoSettings.antiAliasing);
        VideoSettingsInterface.SetShadowQuality(m_videoSettings.shadowQuality);
        VideoSettingsInterface.SetTextureQuality(m_videoSettings.textureQuality);
    }

    private void ApplyAudioSettings()
    {
        // Each stored volume maps to its mixer channel; there is no stored Master value to apply.
        MixerEvents.SetVolume(VolumeTypes.Music, m_audioSettings.musicAudioVolume);
        MixerEvents.SetVolume(VolumeTypes.SFX, m_audioSettings.sfxAudioVolume);
        MixerEvents.SetVolume(VolumeTypes.VO, m_audioSettings.voAudioVolume);
    }

    private void ApplyCameraSettings()
    {
        // Sensitivity drives only the horizontal look axis, and inversion only the vertical one.
        GlobalAccessor.InputManager.lookXSensitivity = m_cameraSensitivity;
        GlobalAccessor.InputManager.invertLookY = m_invertCameraControls;
    }

    public void InitValues()
    {
		rumbleActive = true;

		// New objects replace any previous ones. The default resolution is the display's current
		// mode, so a 2560x1440 display at 144 Hz becomes the stored default.
		m_videoSettings = new VideoSettings ();
		m_videoSettings.resolution = new ResolutionInfo();
		m_videoSettings.resolution.width = Screen.currentResolution.width;
		m_videoSettings.resolution.height = Screen.currentResolution.height;
		m_videoSettings.resolution.refreshRate = Screen.currentResolution.refreshRate;
		m_videoSettings.antiAliasing = true;
		m_videoSettings.shadowQuality = ShadowQuality.All;
		m_videoSettings.textureQuality = 1;
		m_videoSettings.fullScreen = true;
		m_videoSettings.vSync = true;
		
		m_audioSettings = new AudioSettings ();
		m_audioSettings.musicAudioVolume = 1.0f;
		m_audioSettings.sfxAudioVolume = 1.0f;
		m_audioSettings.voAudioVolume = 1.0f;

		m_cameraSensitivity = 0.5f;
        m_invertCameraControls = false;
    }

    /// <summary>
    /// Differs from InitStorage only in the isLoaded value left on the base.
    /// </summary>
    public void InitConfigs()
    {
        isLoaded = false;
        this.InitValues();
    }

    public void InitStorage()
    {
        this.isLoaded = true;
        this.InitValues();
    }

	/// <summary>
	/// Restores defaults in memory, then persists them, passing the callback through to Save.
	/// </summary>
	public void Reset(SaveComplete onSaveComplete = null)
    {
        this.InitValues();
        this.Save(onSaveComplete);
    }

	public override void Save(SaveComplete onSaveComplete = null)
    {
        base.Save(onSaveComplete);
    }
    #endregion


    #region VideoSettingsInterface
    public List<ResolutionInfo> GetAvailableResolutions()
    {
        return VideoSettingsInterface.GetAvailableResolutions();
    }

    public int GetResolutionIndex(ResolutionInfo resolutionInfo)
    {
        return VideoSettingsInterface.GetResolutionIndex(resolutionInfo);
    }

    public VideoSettings GetCurrentVideoSettings()
    {
        // Returns a new instance built from the stored settings, not the stored object itself.
        VideoSettings newCopy = new VideoSettings(this.m_videoSettings);
        return newCopy;
    }

    public void SetVideoSettings(VideoSettings newSettings)
    {
        // Keeps a new instance built from the argument, not the caller's object; nothing is
        // applied to the engine here.
        this.m_videoSettings = new VideoSettings(newSettings);
    }
    #endregion


    #region AudioSettingsInterface
    public float GetAudioVolume(VolumeTypes volumeType)
    {
        switch(volumeType)
        {
            // Master has no stored value, so it falls through to the 1.0 returned for any type not
            // listed.
            case VolumeTypes.Master:
            {
                break;
            }
            case VolumeTypes.Music:
            {
                return this.m_audioSettings.musicAudioVolume;
            }
            case VolumeTypes.SFX:
            {
                return this.m_audioSettings.sfxAudioVolume;
            }
            case VolumeTypes.VO:
            {
                return this.m_audioSettings.voAudioVolume;
            }
        }
        return 1.0f;
    }
    
    /// <summary>
    /// Values are stored as given, with no clamping; Master is ignored and the mixer is not updated
    /// here.
    /// </summary>
    public void SetAudioVolume(VolumeTypes volumeType, float normalisedValue)
    {
        switch(volumeType)
        {
            case VolumeTypes.Master:
            {
                break;
            }
            case VolumeTypes.Music:
            {
                this.m_audioSettings.musicAudioVolume = normalisedValue;
                break;
            }
            case VolumeTypes.SFX:
            {
                this.m_audioSettings.sfxAudioVolume = normalisedValue;
                break;
            }
            case VolumeTypes.VO:
            {
                this.m_audioSettings.voAudioVolume = normalisedValue;
                break;
            }
        }
    }
    #endregion

    #region CameraSettingsInterface
    /// <summary>
    /// Only defers to the base load; applying the loaded values is left to OnConfigLoaded.
    /// </summary>
    public override void Load(LoadComplete onLoadCompleteCallback = null)
    {
        base.Load(onLoadCompleteCallback);
    }

    public float GetCameraSensitivity()
    {
        return this.m_cameraSensitivity;
    }

    public void SetCameraSensitivity(float sensitivity)
    {
        // The value is stored first, then the camera controller, if one exists, is asked to
        // refresh its flight sensitivity.
        m_cameraSensitivity = sensitivity;
        if (DragonGlobalAccessor.DragonCameraController != null)
        {
            DragonGlobalAccessor.DragonCameraController.UpdateFlighCameraSensitivity();
        }
    }

    public bool GetInvertCameraControls()
    {
        return m_invertCameraControls;
    }

    public void SetInvertCameraControls(bool invert)
    {
        // Same pattern as sensitivity: store first, then tell any existing camera controller to
        // refresh its inverted axis.
        m_invertCameraControls = invert;
        if(DragonGlobalAccessor.DragonCameraController != null)
        {
            DragonGlobalAccessor.DragonCameraController.UpdateFlighCameraInvertAxis();
        }
    }
    #endregion
}
}
