/*
 * Runs the graphics options panel by mapping its dropdowns, toggles and sliders onto Unity
 * QualitySettings, the screen resolution, the post-processing profile, water quality and the
 * player camera. The same values are copied into and out of an RGD_Settings_Graphics record for
 * saving. SettingStart fills the dropdowns and snapshots some post effects, and these are written
 * back whenever the menu scene loads again. Load pushes stored values into the controls and
 * applies most of them, while each On...Change handler applies one control as soon as the player
 * changes it. SettingsUpdate runs each frame outside the menu to switch the sky fog off under
 * water.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.AzureSky;
using UltimateWater;
using UnityEngine.PostProcessing;

public class GraphicsSettingsBox : OptionsMenuBox
{
    /// <summary>
    /// Static overrides read by ApplyCurrentResolutionAndFullscreenMode. Width and height take
    /// effect only when both are above zero, and the fullscreen value only when it lies in 0..3, so
    /// the default -1 leaves the dropdowns in charge.
    /// </summary>
    public static int OverrideScreenWidth = -1;
    public static int OverrideScreenHeight = -1;
    public static int OverrideFullScreen = -1;

	[SerializeField]
    [Header("Components")]
    private Dropdown resolutionDropdown = null;
    [SerializeField]
    private Dropdown waterQualityDropdown = null;
    [SerializeField]
    private Dropdown qualitySettingsDropdown = null;
    [SerializeField]
    private Dropdown textureQualityDropdown = null;
    [SerializeField]
    private Dropdown shadowTypeDropdown = null;
    [SerializeField]
    private Dropdown shadowCascadeDropdown = null;
    [SerializeField]
    private Dropdown shadowResolutionDropdown = null;
    [SerializeField]
    private Dropdown reflectionsDropdown = null;
    [SerializeField]
    private Dropdown fpsCapDropdown = null;
    [SerializeField]
    private Dropdown fullscreenModeDropdown = null;
    [SerializeField]
    private Toggle vsyncToggle = null;
    [SerializeField]
    private Toggle aoToggle = null;
    [SerializeField]
    private Toggle aaToggle = null;
    [SerializeField]
    private Slider shadowDistanceSlider = null;
    public Slider FOVSlider;
    public PostProcessingProfile postEffects;
    /// <summary>
    /// Whether chromatic aberration and vignette were on when SettingStart ran;
    /// LoadPostEffectSettings writes these back.
    /// </summary>
    public bool aberationEnabled,vignetteEnabled;
    /// <summary>
    /// Effect settings captured from the profile at SettingStart and restored each time the menu
    /// scene loads.
    /// </summary>
    private ChromaticAberrationModel.Settings aberationSettings;
    private VignetteModel.Settings vignetteSettings;
    private ColorGradingModel.Settings colorGradingSettings;
    private AzureSkyFogScattering skyFog;
    private Water water;

    /// <summary>
    /// When true, SettingsUpdate switches the camera's sky fog according to how far the local
    /// player is submerged.
    /// </summary>
    public bool disableEffectsUnderwater = true;

    /// <summary>
    /// Finds the scene's Water on first use and caches it. Unity's overloaded null check also
    /// treats a destroyed object as null, so after a scene change the next access searches again.
    /// Callers skip water quality changes when this returns null.
    /// </summary>
    public Water PlaywayWater
    {
        get 
		{
			if (water == null)
			{
				water = FindObjectOfType<Water>();
			}
			return water; 
		}
    }
    private Network_Player localPlayer;
    /// <summary>
    /// Kept so the delayed LoadResolutionAndFullscreenModeLate call, which takes no arguments, can
    /// reach the settings passed to the latest Load.
    /// </summary>
    private RGD_Settings lastLoadedSetting;
    /// <summary>
    /// Looked up lazily on the local player's camera by ApplyVolumetricLightingProperties and
    /// cached after the first successful lookup.
    /// </summary>
    private VolumetricLightRenderer volumetricLightRenderer;

    public override void SettingStart()
    {
        Initialize();
        // The snapshot is taken here, before the sceneLoaded handler is registered, because
        // LoadPostEffectSettings writes back whatever was captured at this point.
        SavePostEffectSettings();
        // Removed again in OnDestroy, so a destroyed box is not called on later scene loads.
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
    }

    /// <summary>
    /// Each call does at most one step. It first obtains the local player, then on a later call the
    /// fog component, and returns after each lookup, so fog control begins a few frames into
    /// gameplay. Fog goes off only at full submersion and back on only at none, so while the player
    /// is partly submerged the fog keeps whatever state it last had.
    /// </summary>
    public override void SettingsUpdate()
    {
        // The base Update logic runs on every call, even in the menu scene where the rest is
        // skipped.
        base.Update();
        if (Raft_Network.InMenuScene) { return; }

        if (disableEffectsUnderwater)
        {
            if (localPlayer == null)
            {
                localPlayer = ComponentManager<Network_Player>.Value;
                return;
            }

            SubmersionState submersion = localPlayer.PersonController.SubmersionState;

            if (skyFog == null)
            {
                skyFog = localPlayer.Camera.GetComponent<AzureSkyFogScattering>();
                return;
            }

            if (submersion == SubmersionState.Full && skyFog.enabled)
            {
                skyFog.enabled = false;
                return;
            }

            if (submersion == SubmersionState.None && !skyFog.enabled)
            {
                skyFog.enabled = true;
                return;
            }
        }
    }

    private void SceneManager_sceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Returning to the menu scene undoes any gameplay changes to chromatic aberration,
        // vignette and color grading on the shared profile.
        if (scene.name == Raft_Network.MenuSceneName)
        {
            LoadPostEffectSettings();
        }
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
    }

    /// <summary>
    /// Most fields come from live engine state (quality level, vsync, texture limit, shadow
    /// settings, post effects), while resolution, frame cap and fullscreen mode are stored as
    /// dropdown indices. Width, height and refresh rate are also stored from
    /// Screen.currentResolution, but Load restores the resolution from the index alone.
    /// </summary>
    public override void Save(RGD_Settings settings)
    {
        base.Save(settings);
        settings.graphics.overallQuality = QualitySettings.GetQualityLevel();
        settings.graphics.waterQuality = WaterQualitySettings.Instance.GetQualityLevel();
        settings.graphics.resolutionIndex = resolutionDropdown.value;
        settings.graphics.resolutionWidth = Screen.currentResolution.width;
        settings.graphics.resolutionHeight = Screen.currentResolution.height;
        settings.graphics.resolutionRefreshRate = Screen.currentResolution.refreshRate;
        settings.graphics.vsync = QualitySettings.vSyncCount;
        settings.graphics.ambientOcclusion = postEffects.ambientOcclusion.enabled;
        settings.graphics.antialiasing = postEffects.antialiasing.enabled;
        settings.graphics.textureQuality = QualitySettings.masterTextureLimit;
        settings.graphics.shadowType = QualitySettings.shadows;
        settings.graphics.shadowCascades = QualitySettings.shadowCascades;
        settings.graphics.shadowDistance = QualitySettings.shadowDistance;
        settings.graphics.shadowResolution = QualitySettings.shadowResolution;
        settings.graphics.fpsIndex = fpsCapDropdown.value;
        settings.graphics.FOVValue = (int) FOVSlider.value;
        settings.graphics.reflectionDropDownValue = (int) SkyManager.ReflectionMode;
        settings.graphics.fullscreenDropdownIndex = fullscreenModeDropdown.value;
    }

    /// <summary>
    /// Puts each stored value into its control. The quality level, water quality, vsync, ambient
    /// occlusion, antialiasing, frame cap and reflections are also applied to the engine here,
    /// while the texture and shadow values are only placed into their controls by this method. The
    /// comparisons before the assignments skip writes that would change nothing.
    /// </summary>
    public override void Load(RGD_Settings settings)
    {
        base.Load(settings);
        lastLoadedSetting = settings;
        // Runs first so that every dropdown already has options when its value is assigned below.
        Initialize();

        qualitySettingsDropdown.value = settings.graphics.overallQuality;
        qualitySettingsDropdown.RefreshShownValue();
        // Setting a quality level replaces vSyncCount and the other per-level QualitySettings with
        // that level's preset, so this happens before vsync is applied further down.
        if (QualitySettings.GetQualityLevel() != settings.graphics.overallQuality)
        {
            QualitySettings.SetQualityLevel(settings.graphics.overallQuality);
        }

        waterQualityDropdown.value = settings.graphics.waterQuality;
        waterQualityDropdown.RefreshShownValue();
        // With no Water in the scene, for example in the menu, only the dropdown is updated.
        if (PlaywayWater != null)
        { 
            if (WaterQualitySettings.Instance.GetQualityLevel() != waterQualityDropdown.value)
            {
                WaterQualitySettings.Instance.SetQualityLevel(waterQualityDropdown.value);
            }
        }

        // When the list is empty, the resolution step is retried once after 0.3 seconds through
        // Invoke. Invoke finds the method by its name string, so renaming
        // LoadResolutionAndFullscreenModeLate would silently stop the retry.
        if (Screen.resolutions.Length == 0) //this is a very strange bug where sometimes the list is just empty
        {
            this.Invoke("LoadResolutionAndFullscreenModeLate", 0.3f);
        }
        else
        {
            LoadResolutionAndFullscreenMode(settings);
        }
        
        if (QualitySettings.vSyncCount != settings.graphics.vsync)
        {
            QualitySettings.vSyncCount = settings.graphics.vsync;
        }
        // Any nonzero stored vsync count shows as checked, and toggling it again from the UI
        // writes 1.
        vsyncToggle.isOn = settings.graphics.vsync != 0;

        if (postEffects.ambientOcclusion.enabled != settings.graphics.ambientOcclusion)
        {
            postEffects.ambientOcclusion.enabled = settings.graphics.ambientOcclusion;
        }
        aoToggle.isOn = settings.graphics.ambientOcclusion;

        if (postEffects.antialiasing.enabled != settings.graphics.antialiasing)
        {
            postEffects.antialiasing.enabled = settings.graphics.antialiasing;
        }
        aaToggle.isOn = settings.graphics.antialiasing;

        // Converts the stored masterTextureLimit into a dropdown index, the inverse of
        // OnTextureQualityChange: the default limit of 1 becomes index 2, and a limit of 0 becomes
        // index 3.
        textureQualityDropdown.value = Mathf.Abs(settings.graphics.textureQuality - 3);
        textureQualityDropdown.RefreshShownValue();

        shadowTypeDropdown.value = (int) settings.graphics.shadowType;
        shadowTypeDropdown.RefreshShownValue();

        shadowResolutionDropdown.value = (int) settings.graphics.shadowResolution;
        shadowResolutionDropdown.RefreshShownValue();

        // Maps a stored cascade count to its dropdown index: 4 gives 2, 2 gives 1, and 0 gives 0.
        shadowCascadeDropdown.value = settings.graphics.shadowCascades > 0 ? settings.graphics.shadowCascades / 2 : 0;
        shadowCascadeDropdown.RefreshShownValue();

        shadowDistanceSlider.value = settings.graphics.shadowDistance;

        fpsCapDropdown.value = settings.graphics.fpsIndex;
        fpsCapDropdown.RefreshShownValue();
        // The handler is called directly so that the loaded index becomes an actual frame rate
        // target.
        OnFPSCapChange();

        reflectionsDropdown.value = settings.graphics.reflectionDropDownValue;
        reflectionsDropdown.RefreshShownValue();
        // Called directly so that SkyManager picks up the loaded reflection mode.
        OnReflectionsChange();

        FOVSlider.value = settings.graphics.FOVValue;
    }

    //ON OPTIONS CHANGE
    public void OnQualityChange()
    {
        // A level change resets the individual quality settings to that level's preset.
        // ApplyCustomProperties therefore re-applies the texture and shadow choices still shown in
        // the controls afterwards. Volumetric lighting follows the same dropdown index, and unused
        // assets are released last, after the texture limit may have changed.
        QualitySettings.SetQualityLevel(qualitySettingsDropdown.value);
        ApplyCustomProperties();
        ApplyVolumetricLightingProperties(qualitySettingsDropdown.value);
        Resources.UnloadUnusedAssets();
    }

    public void OnResolutionChange()
    {
        ApplyCurrentResolutionAndFullscreenMode();
    }
    public void OnFullscreenModeChange()
    {
        ApplyCurrentResolutionAndFullscreenMode();
    }

    public void OnVsyncChange()
    {
        // Only 0 or 1 is ever written from the toggle.
        QualitySettings.vSyncCount = (vsyncToggle.isOn) ? 1 : 0;
    }

    public void OnAOChange()
    {
        postEffects.ambientOcclusion.enabled = aoToggle.isOn;
    }

    public void OnAAChange()
    {
        postEffects.antialiasing.enabled = aaToggle.isOn;
    }

    public void OnWaterQualityChange()
    {
        if (PlaywayWater != null)
        { 
            WaterQualitySettings.Instance.SetQualityLevel(waterQualityDropdown.value);
        }
    }

    public void OnTextureQualityChange()
    {
        // Index 3 gives limit 0, which means full-size textures, and index 0 gives limit 3; each
        // step of masterTextureLimit halves texture size.
        QualitySettings.masterTextureLimit = 3 - textureQualityDropdown.value;
    }

    public void OnShadowTypeChange()
    {
        // The index is cast directly, so the dropdown order must follow ShadowQuality: Disable,
        // HardOnly, All.
        QualitySettings.shadows = (ShadowQuality) shadowTypeDropdown.value;
    }

    public void OnShadowCascadeChange()
    {
        // Indices 0, 1 and 2 mean 0, 2 and 4 cascades. Any other index leaves the current setting
        // unchanged, whereas DropDownToCascade maps it to 4.
        switch (shadowCascadeDropdown.value)
        {
            case 0:
                QualitySettings.shadowCascades = 0;
                break;
            case 1:
                QualitySettings.shadowCascades = 2;
                break;
            case 2:
                QualitySettings.shadowCascades = 4;
                break;
        }
    }

    public void OnShadowDistanceChange()
    {
        QualitySettings.shadowDistance = shadowDistanceSlider.value;
    }

    public void OnShadowResolutionChange()
    {
        // Cast directly, so the dropdown order must follow ShadowResolution: Low, Medium, High,
        // VeryHigh.
        QualitySettings.shadowResolution = (ShadowResolution) shadowResolutionDropdown.value;
    }

    public void OnReflectionsChange()
    {
        // Cast directly, so the dropdown order must match the ReflectionType values.
        SkyManager.ReflectionMode = (ReflectionType) reflectionsDropdown.value;
    }

    public void OnFPSCapChange()
    {
        // Indices 0 to 5 select 30, 60, 90, 120, 144 or -1, and -1 lets Unity use the platform's
        // default rate instead of a fixed cap. Any other index keeps this 60 fallback; the default
        // fpsIndex of 1 also gives 60.
        int framerate = 60;

        switch (fpsCapDropdown.value)
        {
            case 0:
                framerate = 30;
                break;
            case 1:
                framerate = 60;
                break;
            case 2:
                framerate = 90;
                break;
            case 3:
                framerate = 120;
                break;
            case 4:
                framerate = 144;
                break;
            case 5:
                framerate = -1;
                break;
        }

        if (Application.targetFrameRate != framerate)
        {
            Application.targetFrameRate = framerate;
        }
        // Copied to GameManager on every call, even when Application.targetFrameRate already
        // matched.
        GameManager.targetFrameRate = framerate;
    }

    public void OnFOVSliderChange()
    {
        // The player is looked up on demand, so moving the slider in the menu, where no local
        // player exists, changes nothing but the slider.
        if (localPlayer == null)
        {
            localPlayer = ComponentManager<Network_Player>.Value;
        }

        if (localPlayer != null)
        {
            localPlayer.Camera.fieldOfView = FOVSlider.value;
        }
    }

    //SETTINGS
    private void Initialize()
    {
        // Both steps fill only controls that are still empty, so repeated calls from SettingStart
        // and each Load leave filled dropdowns as they are.
        InitializeResolutions();
        InitializeDropdowns();
    }

    /// <summary>
    /// Each dropdown with no options yet has UpdateLocalization called on its
    /// LocalizeDropdownDravelin component, so every one of these dropdowns must carry that
    /// component.
    /// </summary>
    private void InitializeDropdowns()
    {
        if (qualitySettingsDropdown.options.Count == 0)
        {
            qualitySettingsDropdown.GetComponent<LocalizeDropdownDravelin>().UpdateLocalization();
        }
        if (waterQualityDropdown.options.Count == 0)
        {
            waterQualityDropdown.GetComponent<LocalizeDropdownDravelin>().UpdateLocalization();
        }
        if (shadowCascadeDropdown.options.Count == 0)
        {
            shadowCascadeDropdown.GetComponent<LocalizeDropdownDravelin>().UpdateLocalization();
        }
        if (shadowResolutionDropdown.options.Count == 0)
        {
            shadowResolutionDropdown.GetComponent<LocalizeDropdownDravelin>().UpdateLocalization();
        }
        if (shadowTypeDropdown.options.Count == 0)
        {
            shadowTypeDropdown.GetComponent<LocalizeDropdownDravelin>().UpdateLocalization();
        }
        if (textureQualityDropdown.options.Count == 0)
        {
            textureQualityDropdown.GetComponent<LocalizeDropdownDravelin>().UpdateLocalization();
        }
        if (fpsCapDropdown.options.Count == 0)
        {
            fpsCapDropdown.GetComponent<LocalizeDropdownDravelin>().UpdateLocalization();
        }
        if (reflectionsDropdown.options.Count == 0)
        {
            reflectionsDropdown.GetComponent<LocalizeDropdownDravelin>().UpdateLocalization();
        }
        if (fullscreenModeDropdown.options.Count == 0)
        {
            fullscreenModeDropdown.GetComponent<LocalizeDropdownDravelin>().UpdateLocalization();
        }
    }

    private void InitializeResolutions()
    {
        // Nothing is added while Screen.resolutions is empty, and the dropdown stays empty until a
        // later call finds resolutions to list.
        if (resolutionDropdown.options.Count == 0)
        {
            System.Collections.Generic.List<string> options = new System.Collections.Generic.List<string>();
            for (int i = 0; i < Screen.resolutions.Length; i++)
            {
                Resolution resolution = Screen.resolutions[i];
                string item = resolution.ToString();
                options.Add(item);
            }
            resolutionDropdown.AddOptions(options);
        }
    }

    private void LoadResolutionAndFullscreenModeLate()
    {
        LoadResolutionAndFullscreenMode(lastLoadedSetting);
    }

    /// <summary>
    /// A stored index outside the dropdown range, such as the default -1, falls back to the last
    /// resolution option. An invalid fullscreen index falls back to 0, which is exclusive
    /// fullscreen. The chosen pair is then applied to the screen at once.
    /// </summary>
    private void LoadResolutionAndFullscreenMode(RGD_Settings settings)
    {
        //Set Resolution dropdown
        if (settings.graphics.resolutionIndex >= 0 && settings.graphics.resolutionIndex < resolutionDropdown.options.Count)
        {
            resolutionDropdown.value = settings.graphics.resolutionIndex;
        }
        else
        {
            resolutionDropdown.value = resolutionDropdown.options.Count - 1;
        }
        resolutionDropdown.RefreshShownValue();

        if (settings.graphics.fullscreenDropdownIndex >= 0 && settings.graphics.fullscreenDropdownIndex < fullscreenModeDropdown.options.Count)
        {
            fullscreenModeDropdown.value = settings.graphics.fullscreenDropdownIndex;
        }
        else
        {
            fullscreenModeDropdown.value = 0;
        }
        
        ApplyCurrentResolutionAndFullscreenMode();
    }

    /// <summary>
    /// Does a linear search for an exact match on width, height and refresh rate. On success it
    /// writes the index to resolutionIndex and returns true; otherwise it leaves resolutionIndex
    /// untouched and returns false.
    /// </summary>
    private bool ResolutionExists(int width, int height, int refreshRate, ref int resolutionIndex)
    {
        for (int i = 0; i < Screen.resolutions.Length; i++)
        {
            Resolution resolution = Screen.resolutions[i];
            if (resolution.width == width && resolution.height == height && resolution.refreshRate == refreshRate)
            {
                resolutionIndex = i;
                return true;
            }
        }

        return false;
    }

    private void SavePostEffectSettings()
    {
        aberationEnabled = postEffects.chromaticAberration.enabled;
        vignetteEnabled = postEffects.vignette.enabled;
        aberationSettings = postEffects.chromaticAberration.settings;
        vignetteSettings = postEffects.vignette.settings;
        colorGradingSettings = postEffects.colorGrading.settings;
    }

    private void LoadPostEffectSettings()
    {
        postEffects.chromaticAberration.enabled = aberationEnabled;
        postEffects.vignette.enabled = vignetteEnabled;
        postEffects.chromaticAberration.settings = aberationSettings;
        postEffects.vignette.settings = vignetteSettings;
        postEffects.colorGrading.settings = colorGradingSettings;
    }

    /// <summary>
    /// Uses the same mappings as the individual handlers, except for cascades: here
    /// DropDownToCascade turns any index other than 0 or 1 into 4.
    /// </summary>
    private void ApplyCustomProperties()
    {
        QualitySettings.masterTextureLimit = 3 - textureQualityDropdown.value;
        QualitySettings.shadows = (ShadowQuality)shadowTypeDropdown.value;
        QualitySettings.shadowCascades = DropDownToCascade(shadowCascadeDropdown.value);
        QualitySettings.shadowDistance = shadowDistanceSlider.value;
        QualitySettings.shadowResolution = (ShadowResolution)shadowResolutionDropdown.value;
    }

    /// <summary>
    /// With no player or camera, nothing happens and the lookup is tried again on the next call.
    /// Levels 2 and up enable the renderer, and only levels 3 and 4 use full resolution. So level 2
    /// gives enabled at half resolution, and levels 0 and 1 give disabled with the resolution still
    /// set to half.
    /// </summary>
    private void ApplyVolumetricLightingProperties(int qualitySettingsValue)
    {
        if (volumetricLightRenderer == null)
        {
            volumetricLightRenderer = GetComponentOnCamera<VolumetricLightRenderer>();
        }
        if (volumetricLightRenderer != null)
        {
            bool enable = VolumetricLightingEnabled(qualitySettingsValue);
            VolumetricLightRenderer.VolumtericResolution resolution = VolumetricLightRenderer.VolumtericResolution.Half;
            switch (qualitySettingsValue)
            {
                case 3: resolution = VolumetricLightRenderer.VolumtericResolution.Full; break;
                case 4: resolution = VolumetricLightRenderer.VolumtericResolution.Full; break;
                default: break;
            }

            if (volumetricLightRenderer.enabled != enable)
            {
                volumetricLightRenderer.enabled = enable;
            }
            if (volumetricLightRenderer.Resolution != resolution)
            {
                volumetricLightRenderer.Resolution = resolution;
            }
        }
    }

    private bool VolumetricLightingEnabled(int qualitySettingsValue)
    {
        return qualitySettingsValue >= 2;
    }

    //DROPDOWN INDICES ARE ARBITRARY
    private int DropDownToCascade(int dropDownValue)
    {
        // 0 gives 0 cascades, 1 gives 2, and every other value, negative ones included, gives 4.
        if (dropDownValue == 0)
        {
            return 0;
        }
        else if (dropDownValue == 1)
        {
            return 2;
        }
        else
        {
            return 4;
        }
    }

    public void ApplyCurrentResolutionAndFullscreenMode()
    {
        Resolution resolution = GetResolutionFromCurrentSettings();
        // An override resolution is a new Resolution whose refresh rate stays at 0, so the
        // dropdown's refresh rate is dropped as well.
        if (OverrideScreenWidth > 0 && OverrideScreenHeight > 0)
        {
            resolution = new Resolution();
            resolution.width = OverrideScreenWidth;
            resolution.height = OverrideScreenHeight;
        }


        FullScreenMode fullScreenMode = GetFullscreenModeFromCurrentSettings();
        // The override is cast straight to the FullScreenMode enum, where 2 is MaximizedWindow and
        // 3 is Windowed, so its numbers differ from the dropdown indices, where 2 means Windowed.
        if (OverrideFullScreen >= 0 && OverrideFullScreen <= 3)
        {
            fullScreenMode = (FullScreenMode)OverrideFullScreen;
        }
        

        Screen.SetResolution(resolution.width, resolution.height, fullScreenMode, resolution.refreshRate);
    }

    private Resolution GetResolutionFromCurrentSettings()
    {
        // Starts from the last entry of Screen.resolutions and switches to the dropdown's entry
        // only when that index lies inside the array, so an out-of-range value picks the last
        // entry.
        Resolution resolution = Screen.resolutions[Screen.resolutions.Length - 1];

        if (resolutionDropdown.value >= 0 && resolutionDropdown.value < Screen.resolutions.Length)
        {
            resolution = (Screen.resolutions[resolutionDropdown.value]);
        }

        return resolution;
    }

    private FullScreenMode GetFullscreenModeFromCurrentSettings()
    {
        // Dropdown 0 is exclusive fullscreen, 1 is borderless fullscreen window, 2 is windowed,
        // and any other value falls back to fullscreen window.
        switch (fullscreenModeDropdown.value)
        {
            case 0:
                return FullScreenMode.ExclusiveFullScreen;
            case 1:
                return FullScreenMode.FullScreenWindow;
            case 2:
                return FullScreenMode.Windowed;
            default:
               return FullScreenMode.FullScreenWindow;
        }
    }

    private T GetComponentOnCamera<T>()
    {
        Network_Player player = ComponentManager<Network_Player>.Value;
        if (player == null || player.Camera == null)
        {
            // Returns null for reference types when there is no local player or camera yet;
            // callers check for this and retry later.
            return default(T);
        }
        return player.Camera.GetComponent<T>();
    }
}

/// <summary>
/// Data record that GraphicsSettingsBox.Save fills and Load reads. It writes itself to a
/// SerializationInfo by key name and is rebuilt from one by the second constructor.
/// </summary>
[System.Serializable]
public class RGD_Settings_Graphics : SerializableBehaviour
{
    public int overallQuality;
    public int waterQuality;

    /// <summary>
    /// Defaults to -1, which Load treats as out of range and replaces with the last resolution.
    /// </summary>
    public int resolutionIndex;
    public int resolutionWidth;
    public int resolutionHeight;
    public int resolutionRefreshRate;

    public int vsync;
    public bool ambientOcclusion;
    public bool antialiasing;

    /// <summary>
    /// Holds QualitySettings.masterTextureLimit, not the dropdown index; Load and
    /// OnTextureQualityChange convert between the two.
    /// </summary>
    public int textureQuality;
    public ShadowQuality shadowType;
    public ShadowResolution shadowResolution;

    public int fullscreenDropdownIndex;

    /// <summary>
    /// A cascade count of 0, 2 or 4, not a dropdown index.
    /// </summary>
    public int shadowCascades;
    public float shadowDistance;
    public int fpsIndex;
    public int FOVValue;
    public int reflectionDropDownValue;

    public RGD_Settings_Graphics() : base()
    {
        // Every field starts from its default through SetDefaults, which is passed an empty
        // StreamingContext.
        SetDefaults(new System.Runtime.Serialization.StreamingContext());
    }

    /// <summary>
    /// Each key written here must match a case in the deserializing constructor. The boxed type of
    /// each value (int, bool, float or enum) must also match the cast used there, because unboxing
    /// to a different type throws.
    /// </summary>
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext sc)
    {
        base.GetObjectData(info, sc);

        info.AddValue("Quality", overallQuality);
        info.AddValue("WaterQuality", waterQuality);
        info.AddValue("ResolutionWidth", resolutionWidth);
        info.AddValue("ResolutionHeight", resolutionHeight);
        info.AddValue("ResolutionRefreshRate", resolutionRefreshRate);
        info.AddValue("VSync", vsync);
        info.AddValue("AmbientOcclusion", ambientOcclusion);
        info.AddValue("Antialiasing", antialiasing);
        info.AddValue("TextureQuality", textureQuality);
        info.AddValue("ShadowType", shadowType);
        info.AddValue("ShadowCascade", shadowCascades);
        info.AddValue("ShadowDistance", shadowDistance);
        info.AddValue("ShadowResolution", shadowResolution);
        info.AddValue("FPSIndex", fpsIndex);
        info.AddValue("ResolutionIndex", resolutionIndex);
        info.AddValue("FOVValue", FOVValue);
        info.AddValue("ReflectionType", reflectionDropDownValue);
        info.AddValue("FullscreenModeIndex", fullscreenDropdownIndex);
    }

    /// <summary>
    /// Entries are read in whatever order they arrive, and names without a case are ignored, so
    /// records with extra keys still load.
    /// </summary>
    public RGD_Settings_Graphics(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext sc) : base(info, sc)
    {
        System.Runtime.Serialization.SerializationInfoEnumerator enumerator = info.GetEnumerator();

        while (enumerator.MoveNext())
        {
            System.Runtime.Serialization.SerializationEntry entry = enumerator.Current;

            switch (entry.Name)
            {
                case "Quality":
                    overallQuality = (int)entry.Value;
                    break;
                case "ResolutionWidth":
                    resolutionWidth = (int)entry.Value;
                    break;
                case "ResolutionHeight":
                    resolutionHeight = (int)entry.Value;
                    break;
                case "ResolutionRefreshRate":
                    resolutionRefreshRate = (int)entry.Value;
                    break;
                case "VSync":
                    vsync = (int)entry.Value;
                    break;
                case "AmbientOcclusion":
                    ambientOcclusion = (bool)entry.Value;
                    break;
                case "Antialiasing":
                    antialiasing = (bool)entry.Value;
                    break;
                case "WaterQuality":
                    waterQuality = (int)entry.Value;
                    break;
                case "TextureQuality":
                    textureQuality = (int)entry.Value;
                    break;
                case "ShadowType":
                    shadowType = (ShadowQuality)entry.Value;
                    break;
                case "ShadowCascade":
                    shadowCascades = (int)entry.Value;
                    break;
                case "ShadowDistance":
                    shadowDistance = (float)entry.Value;
                    break;
                case "ShadowResolution":
                    shadowResolution = (ShadowResolution)entry.Value;
                    break;
                case "FPSIndex":
                    fpsIndex = (int)entry.Value;
                    break;
                case "ResolutionIndex":
                    resolutionIndex = (int)entry.Value;
                    break;
                case "FOVValue":
                    FOVValue = (int)entry.Value;
                    break;
                case "ReflectionType":
                    reflectionDropDownValue = (int)entry.Value;
                    break;
                case "FullscreenModeIndex":
                    fullscreenDropdownIndex = (int)entry.Value;
                    break;
            }
        }
    }

    protected override void SetDefaults(System.Runtime.Serialization.StreamingContext sc)
    {
        base.SetDefaults(sc);

        // Defaults: quality and water level 2, frame cap index 1 (60 fps), texture limit 1
        // (dropdown index 2), four cascades (dropdown index 2), fullscreen index 1 (fullscreen
        // window), FOV 50, vsync 0 (off) and resolution fields -1.
        overallQuality = 2;
        waterQuality = 2;

        vsync = 0;

        resolutionWidth = -1;
        resolutionHeight = -1;
        resolutionRefreshRate = -1;
        ambientOcclusion = true;
        antialiasing = true;
        textureQuality = 1;
        shadowType = ShadowQuality.All;
        shadowCascades = 4;
        shadowDistance = 100;
        shadowResolution = ShadowResolution.High;
        fpsIndex = 1;
        resolutionIndex = -1;
        FOVValue = 50;
        reflectionDropDownValue = 1;
        fullscreenDropdownIndex = 1;
    }
}
