/*
 * Facts drive the game menus as a user does: they press keys through Press and click buttons found
 * by their path under a menu's transform. The frame-rate fact starts the start a second time in
 * the first run's persistent folder, so the second run reads what the first one saved. Dispose
 * runs after each fact and shuts Steam. It also sets the game mode back, because the hardcore fact
 * changes it.
 */
using System;
using System.IO;
using FMODUnity;
using Steamworks;
using UltimateWater;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Engine;

// The start's game menus as a user clicks them: the pause menu, the options window, the death menu,
// and the sound manager's music and ocean.
public class GameMenusTests : IDisposable
{
	/// <summary>
	/// xUnit makes a new instance for each fact and disposes it afterwards, so this runs after
	/// every fact.
	/// </summary>
	public void Dispose()
	{
		SteamAPI.Shutdown();
		// The next start's quick-started world is in the default mode again.
		GameManager.GameMode = GameMode.Normal;
	}

	static void Click(Component menu, string path)
	{
		// A path with no match gives null from Find, and the GetComponent call on it then throws.
		SceneFile.Click(menu.transform.Find(path).GetComponent<Button>());
	}

	[Fact]
	public void PauseMenuOpensTheOptionsResumesAndLeavesToTheMainMenu()
	{
		StartGame();
		PauseMenu pause = UnityEngine.Object.FindObjectOfType<PauseMenu>();
		Settings settings = ComponentManager<Settings>.Value;
		Press(KeyCode.Escape);
		Assert.Equal(MenuType.PauseMenu, CanvasHelper.ActiveMenu);
		Click(pause, "PausePanel/Buttons/Options");
		Assert.True(settings.IsOpen);
		// The options window is closed before Continue is clicked, so the pause menu is the one
		// still open.
		Click(settings, "OptionsCanvas/Close");
		Click(pause, "PausePanel/Buttons/Continue");
		Assert.Equal(MenuType.None, CanvasHelper.ActiveMenu);

		Press(KeyCode.Escape);
		// Leaving takes three clicks (exit, confirm yes, exit without saving), then 30 frames for
		// the menu scene to load.
		Click(pause, "PausePanel/Buttons/ExitMainMenu");
		Click(pause, "PausePanel/YesNo/Yes");
		Click(pause, "PausePanel/Save/ExitWithoutSave");
		Frames(30);
		Assert.Equal(Raft_Network.MenuSceneName, SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void FrameRateCapChosenInTheOptionsIsReadBackAtTheNextStart()
	{
		StartGame();
		Settings settings = ComponentManager<Settings>.Value;
		// Dropdown entry 3 sets a 120 cap, and it is applied as soon as the value changes.
		settings.graphicsBox.transform.Find("fpsCapDropdown").GetComponent<Dropdown>().value = 3;
		Assert.Equal(120, Application.targetFrameRate);
		Click(settings, "OptionsCanvas/Close");
		// The folder is kept because Fresh creates a new one.
		string folder = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");

		// Both rates are cleared first, so 120 can come back only from the saved settings.
		Application.targetFrameRate = -1;
		GameManager.targetFrameRate = 60;
		Engine.Fresh();
		// Fresh has just pointed the variable at a new folder; it is pointed back at the first
		// run's folder.
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
		Scenes.Load();
		SteamAPI.Init();
		SceneManager.LoadScene(Raft_Network.MenuSceneName);
		Frames(5);
		Assert.Equal((120, 120), (Application.targetFrameRate, GameManager.targetFrameRate));
	}

	[Fact]
	public void ReboundKeyIsResetByTheControlsBoxDefaults()
	{
		StartGame();
		ControlsSettingsBox controls = ComponentManager<Settings>.Value.controls;
		Click(controls, "Jump/MainKey");
		// After the row's MainKey button is clicked, the next key pressed (J) becomes Jump's main
		// key.
		Press(KeyCode.J);
		Assert.Equal(KeyCode.J, MyInput.Keybinds["Jump"].MainKey);
		Click(controls, "Defaults");
		Assert.Equal(KeyCode.Space, MyInput.Keybinds["Jump"].MainKey);
	}

	// Hardcore chosen by its tab in the menu's New game box: the world is made and saved in it, and death
	// there offers no respawn.
	[Fact]
	public void DeathInAHardcoreWorldMadeFromTheMenuShowsNoRespawnButton()
	{
		Engine.Fresh();
		Scenes.Load();
		SteamAPI.Init();
		SceneManager.LoadScene(Raft_Network.MenuSceneName);
		Frames(60);
		SceneFile.Click(Scenes.NewGameButton);
		Frames(1);
		Transform tab = Scenes.WorldNameField.transform.parent.Find("GameModeTabs/Hardcore");
		// The tab's EventTrigger is clicked directly, using a pointer event with no event system.
		tab.GetComponent<EventTrigger>().OnPointerClick(new PointerEventData(null));
		Scenes.WorldNameField.text = "Island";
		Frames(1);
		SceneFile.Click(Scenes.CreateGameButton);
		Frames(60);

		// The world is read back from the latest backup in Island's world folder, to check the
		// mode was saved.
		RGD_Game saved = ComponentManager<SaveAndLoad>.Value.GetLatestRGDGameFromBackupFolders(new DirectoryInfo(SaveAndLoad.WorldPath + "Island"), out _);
		Assert.Equal(GameMode.Hardcore, saved.mode);
		Network_Player player = ComponentManager<Raft_Network>.Value.GetLocalPlayer();
		// 1000 damage kills the player at once.
		player.Stats.Damage(1000f, player.transform.position, Vector3.up, EntityType.Enemy);
		Frames(1);

		Assert.Equal(MenuType.DeathMenu, CanvasHelper.ActiveMenu);
		Transform panel = UnityEngine.Object.FindObjectOfType<DeathMenu>().transform.Find("Panel");
		Assert.True(panel.gameObject.activeInHierarchy);
		Assert.False(panel.Find("Respawn").gameObject.activeInHierarchy);
	}

	[Fact]
	public void MusicAndTheOceanPlayAndTheOceanFollowsTheWeather()
	{
		StartGame();
		SoundManager sound = ComponentManager<SoundManager>.Value;
		StudioEventEmitter ocean = sound.transform.Find("Ocean").GetComponent<StudioEventEmitter>();
		Assert.True(sound.eventEmitter_Music.IsPlaying());
		Assert.True(ocean.IsPlaying());

		// Weather whose sea has half the roughest wind.
		WaterProfile profile = ScriptableObject.CreateInstance<WaterProfile>();
		profile.Data.WindSpeed = 7f;
		UnityEngine.Object.FindObjectOfType<WaterProfileBlend>()._Profiles.Add(profile);
		SO_Weather weather = ComponentManager<WeatherManager>.Value.GetCurrentWeather().so_weather;
		weather.waterProfile = profile;
		// A very short transition lets the ocean reach the new profile within the five frames.
		weather.waterTransitionDuration = 0.01f;
		Frames(5);
		ocean.EventInstance.getParameterByName("roughness", out float roughness);
		// Roughness must be 0.5, compared to three decimals.
		Assert.Equal(0.5f, roughness, 3);
	}
}
