/*
 * Owns the options window as one persistent object. It loads the settings file, hands the
 * resulting RGD_Settings to every child options box, and writes the boxes' values back to disk
 * when the window closes. Opening reloads from disk before showing, while closing saves and then
 * raises OnSettingsChanged. The subscribers of OnSettingsChanged are dropped whenever a scene
 * finishes loading. Item names and descriptions are also refreshed here whenever the language
 * changes.
 */
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using I2.Loc;

public class Settings : MenuBox, SceneEventInterface
{
	public static int AppBuildID;

	public static Action OnSettingsChanged;

    public static bool HelperLogToEditor = false;
	
	[SerializeField] private bool helperLogToEditor = false;
	public ControlsSettingsBox controls;
	public GraphicsSettingsBox graphicsBox;

	[SerializeField] private GameObject optionsCanvas = null;
	[SerializeField] private RectTransform panel = null;
	[SerializeField] private RectTransform mainMenuPos = null;
	[SerializeField] private RectTransform inGamePos = null;

	public static string VersionNumberText => "Version " + Application.version + " (" + AppBuildID + ")";

	public override bool IsOpen => optionsCanvas.activeInHierarchy;


	#region General Functions
	private static bool initialized;

	private OptionsMenuBox[] optionMenuboxes;
	private string path;

	private RGD_Settings settings;

	private void Awake()
	{
		// Any later copy destroys itself, so only the first instance is registered and kept across
		// scenes.
		if (initialized)
		{
			Destroy(gameObject);
			return;
		}
		initialized = true;
		AppBuildID = 10199006;
		DontDestroyOnLoadManager.AddGameObject(gameObject);
		ComponentManager<Settings>.Value = this;
		optionMenuboxes = GetComponentsInChildren<OptionsMenuBox>(true);
		LocalizationManager.OnLocalizeEvent += OnLocalize;
		HelperLogToEditor = helperLogToEditor;
	}


	private void Start()
	{
		// The path is set in Start, after Awake, so Load and Save depend on Start having run.
		// Boxes are started before their first load.
		path = SaveAndLoad.PlayerPath + "Settings.rgd";
		StartBoxes();
		LoadAllBoxes();
	}

	private void CheckCommandLine()
	{
		string[] commandLineArgs = Environment.GetCommandLineArgs();
		foreach (string commandLine in commandLineArgs)
		{
			if (commandLine == "-screen-fullscreen")
			{
			}
		}
	}

	public override void Update()
	{
		base.Update();
		foreach (OptionsMenuBox menubox in optionMenuboxes)
		{
			menubox.SettingsUpdate();
		}
	}

	private void OnLocalize()
	{
		foreach (Item_Base item in ItemManager.GetAllItems())
		{
			ItemInstance_Inventory inventory = item.settings_Inventory;
			string term = Helper.GetTerm(inventory.LocalizationTerm);
			// A localized term containing '@' is split into display name and description, e.g.
			// "Plank@A piece of wood" gives the name "Plank" and the description "A piece of
			// wood". Terms without '@' leave the item text unchanged.
			if (!string.IsNullOrEmpty(term) && term.Contains("@"))
			{
				string[] values = term.Split('@');
				inventory.DisplayName = values[0];
				inventory.Description = values[1];
			}
		}
	}

	void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
	{
		if (sceneEvent == SceneEvent.OnLoadComplete)
		{ // clear on settings changed events
			// Drops the subscribers left from the previous scene each time loading completes.
			OnSettingsChanged = null;
		}
	}

	#endregion

	#region Tick Functions
	public override void Open()
	{
		// Each open reloads all boxes from the file and moves the panel to the main-menu or
		// in-game position.
		if (!optionsCanvas.activeInHierarchy)
		{
			optionsCanvas.SetActive(true);
			LoadAllBoxes();
			SetCorrectPosition();
		}
	}

	public override void Close()
	{
		if (optionsCanvas.activeInHierarchy)
		{
			optionsCanvas.SetActive(false);
			SaveAll();
		}
	}

	public override void Toggle()
	{
		if (optionsCanvas.activeInHierarchy)
			Close();
		else
			Open();
	}


	public void ToggleMenuBox(MenuBox menubox)
	{
		menubox.Toggle();
	}
	#endregion

	#region options gameObject functions

	private void StartBoxes()
	{
		foreach (OptionsMenuBox menubox in optionMenuboxes)
		{
			menubox.SettingStart();
		}
	}

	private void SetCorrectPosition()
	{
		if (Raft_Network.InMenuScene)
		{
			panel.localPosition = mainMenuPos.localPosition;
		}
		else
		{
			panel.localPosition = inGamePos.localPosition;
		}
	}

	#endregion

	#region Save/Load

	private void SaveAll()
	{
		// Created on demand so saving works even if Load never ran; each box then writes its
		// values into it before it is serialized.
		if (settings == null)
		{
			settings = new RGD_Settings();
		}
		foreach (OptionsMenuBox menubox in optionMenuboxes)
		{
			menubox.Save(settings);
		}
		Save(settings);
		
		OnSettingsChanged?.Invoke();
	}

	public void Save(RGD_Settings settings)
	{
		var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
		// If the file cannot be created, the failure is only logged, and SaveAll still raises
		// OnSettingsChanged.
		var file = FileManager.CreateFile(path);
		if (file != null)
		{
			bf.Serialize(file, settings);
			file.Close();
		}
		else { Debug.Log("Unable to save settings file"); }
	}

	private void LoadAllBoxes()
	{
		Load();
		foreach (OptionsMenuBox menubox in optionMenuboxes)
		{
			menubox.Load(settings);
		}
	}

	public RGD_Settings Load()
	{
		if (File.Exists(path))
		{
			var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			var file = FileManager.OpenFile(path, FileMode.Open);
			if (file == null)
			{
				Helper.LogBuild("Unable to open settings file, does it have read&write permissions?");
			}
			else
			{
				// Cleared first so that a failed deserialize falls through to a fresh default
				// RGD_Settings below.
				settings = null;
				try
				{
					settings = (RGD_Settings)bf.Deserialize(file);
				}
				catch (Exception e)
				{
					Debug.Log(e);
					file.Close();
				}
				file.Close();
			}
		}
		if (settings == null)
			settings = new RGD_Settings();
		return settings;
	}

	public RGD_Settings Current
	{
		get {
			// Loads on first access, and Load falls back to defaults, so Current is never null.
			if (settings == null) settings = Load();
			return settings;
		}
	}
	#endregion
}
