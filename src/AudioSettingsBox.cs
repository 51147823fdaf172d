/*
 * Binds six volume sliders to FMOD VCA handles and a dropdown to the music emitter's playback-rate
 * parameter. SettingStart must run first, because it fetches the VCA handles and subscribes the
 * sliders so that any move pushes every volume to the mixer. Save copies slider values into the
 * settings object. Load writes them back into the sliders and dropdown and then applies the
 * volumes, delaying the first application by half a second.
 */
using UnityEngine;
using UnityEngine.UI;
using FMODUnity;
using FMOD.Studio;

public class AudioSettingsBox : OptionsMenuBox {

    #region Variables / properties
    
    /// <summary>
    /// Starts true so that only the first Load takes the delayed path, and every later Load applies
    /// volumes immediately.
    /// </summary>
    private bool firstTime = true;

    [Header("Components")]

    [Space(20)]
    [SerializeField] private UISlider masterVolumeSlider;
    [SerializeField] private UISlider musicVolumeSlider;
    [SerializeField] private UISlider ambienceVolumeSlider;
    [SerializeField] private UISlider sfxVolumeSlider;
    [SerializeField] private UISlider uiVolumeSlider;
    [SerializeField] private UISlider notebookVolumeSlider;

    [SerializeField] private Dropdown musicRateDropdown;


    /// <summary>
    /// Setters take a fraction and scale it by that slider's MaxValue, so 0.5 on a slider with
    /// MaxValue 10 calls SetValue(5); getters return NormalizedValue, which both Save and
    /// ApplyVolumeToMixer read.
    /// </summary>
    public float MasterVolume { get => masterVolumeSlider.NormalizedValue; set {float v = masterVolumeSlider.MaxValue * value; masterVolumeSlider.SetValue(v);}}
    public float MusicVolume { get => musicVolumeSlider.NormalizedValue; set {float v = musicVolumeSlider.MaxValue * value; musicVolumeSlider.SetValue(v);}}
    public float AmbienceVolume { get => ambienceVolumeSlider.NormalizedValue; set {float v = ambienceVolumeSlider.MaxValue * value; ambienceVolumeSlider.SetValue(v);}}
    public float SFXVolume { get => sfxVolumeSlider.NormalizedValue; set {float v = sfxVolumeSlider.MaxValue * value; sfxVolumeSlider.SetValue(v);}}
    public float UIVolume { get => uiVolumeSlider.NormalizedValue; set {float v = uiVolumeSlider.MaxValue * value; uiVolumeSlider.SetValue(v);}}
    public float NotebookVolume { get => notebookVolumeSlider.NormalizedValue; set {float v = notebookVolumeSlider.MaxValue * value; notebookVolumeSlider.SetValue(v);}}
    
    #endregion

    #region Settings

    public override void SettingStart() {
        base.SettingStart();

        // Load dropdown options
        InitializeDropdowns();

        // get vca's (mostly to adjust volume)
        VCA_Master = RuntimeManager.GetVCA("vca:/master");
        VCA_Music = RuntimeManager.GetVCA("vca:/music");
        VCA_Ambience = RuntimeManager.GetVCA("vca:/ambience");
        VCA_SFX = RuntimeManager.GetVCA("vca:/sfx");
        VCA_UI = RuntimeManager.GetVCA("vca:/ui");
        VCA_Notebook = RuntimeManager.GetVCA("vca:/logs");

        // Events
        masterVolumeSlider.SliderEvent.AddListener(delegate(float a) { OnSliderValueChanged(); });
        musicVolumeSlider.SliderEvent.AddListener(delegate(float a) { OnSliderValueChanged(); });
        ambienceVolumeSlider.SliderEvent.AddListener(delegate(float a) { OnSliderValueChanged(); });
        sfxVolumeSlider.SliderEvent.AddListener(delegate(float a) { OnSliderValueChanged(); });
        uiVolumeSlider.SliderEvent.AddListener(delegate(float a) { OnSliderValueChanged(); });
        notebookVolumeSlider.SliderEvent.AddListener(delegate(float a) { OnSliderValueChanged(); });
    }
    
    public override void Save(RGD_Settings settings) {
        base.Save(settings);

        settings.audio.masterVolume = MasterVolume;
        settings.audio.musicVolume = MusicVolume;
        settings.audio.ambienceVolume = AmbienceVolume;
        settings.audio.sfxVolume = SFXVolume;
        settings.audio.uiVolume = UIVolume;
        settings.audio.notebookVolume = NotebookVolume;

        // Stores the index, not the rate, and the index-to-rate mapping exists only in
        // OnMusicRateDropdownChanged.
        settings.audio.musicRateDropdownIndex = musicRateDropdown.value;
    }

    public override void Load(RGD_Settings settings) {
        base.Load(settings);
        
        // Load dropdown options
        InitializeDropdowns();

        MasterVolume = settings.audio.masterVolume;
        MusicVolume = settings.audio.musicVolume;
        AmbienceVolume = settings.audio.ambienceVolume;
        SFXVolume = settings.audio.sfxVolume;
        UIVolume = settings.audio.uiVolume;
        NotebookVolume = settings.audio.notebookVolume;

        // Options are filled above first because Unity's Dropdown clamps value to its option
        // count; RefreshShownValue updates the caption to the selected option.
        musicRateDropdown.value = settings.audio.musicRateDropdownIndex;
        musicRateDropdown.RefreshShownValue();

        // Load at half a second to give vca's time to load
        if (firstTime) {
            firstTime = false;
            // Invoke finds LateLoad by its string name, so renaming that method silently stops the
            // first application.
            Invoke("LateLoad", 0.5f);
        }
        else {
            ApplyVolumeToMixer();
        }
    }
    private void LateLoad() {
        ApplyVolumeToMixer();
    }
    #endregion

    #region Dropdown 

    private void InitializeDropdowns()
    {
        // Only run if options were not loaded yet
        if (musicRateDropdown.options.Count == 0)
            musicRateDropdown.GetComponent<LocalizeDropdownDravelin>().UpdateLocalization();
    }

    #endregion

    #region VCA Stuff
    /// <summary>
    /// These handles are filled in SettingStart, and ApplyVolumeToMixer depends on that having run.
    /// </summary>
    private VCA VCA_Master, VCA_Music, VCA_Ambience, VCA_SFX, VCA_UI, VCA_Notebook;
    /// <summary>
    /// Passes each property's value to FMOD as linear volume, where 1 is the VCA's full level and 0
    /// is silence.
    /// </summary>
    private void ApplyVolumeToMixer() {
        VCA_Master.setVolume(MasterVolume);
        VCA_Music.setVolume(MusicVolume);
        VCA_Ambience.setVolume(AmbienceVolume);
        VCA_SFX.setVolume(SFXVolume);
        VCA_UI.setVolume(UIVolume);
        VCA_Notebook.setVolume(NotebookVolume);
    }

    private void OnSliderValueChanged() {
        ApplyVolumeToMixer();
    }

    #endregion

    public void OnMusicRateDropdownChanged() {
        SoundManager sm = ComponentManager<SoundManager>.Value;
        if (sm != null) {
            float rate = 0f;
            // Index 0 gives rate 0, 1 gives 0.5, 2 gives 4, 3 gives 16 and 4 gives 32; any other
            // index falls to default and keeps 0.
            switch (musicRateDropdown.value)
			{
			case 0:
				rate = 0f;
				break; 
			case 1:
				rate = 0.5f;
				break;
			case 2:
				rate = 4f;
				break;
			case 3:
				rate = 16f;
				break;
			case 4:
				rate = 32;
				break;
			default:
				break;
			}
            sm.eventEmitter_Music.SetParameter("playbackrate",  rate);
        }
        else {
            // Without the SoundManager the selection stays in the dropdown and is still saved, but
            // no rate reaches the emitter.
            Debug.Log("Can't apply musicrate from audiosettingsbox because soundmanager was null");
        }
    }
}
