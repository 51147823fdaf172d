using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static SceneFile;

/*
 * The content of the game's two scenes that its own Awake and Start need, made when the engine loads
 * each scene. The persistent managers (Raft_Network, SaveAndLoad, Settings) come with the scene the
 * game starts in and stay through DontDestroyOnLoadManager. They are not made again with the next
 * scene: a second Raft_Network would be destroyed by its Awake but would still run its OnEnable there
 * (Destroy waits for the end of the frame) and host a single-player game over the running session.
 */
public static class Scenes
{
	public static string MenuSceneName = "MainMenuScene";
	public static string GameSceneName = "MainScene";

	// What the user clicks and types (kept for the start's user part).
	public static Button NewGameButton;
	public static InputField WorldNameField;
	public static Button CreateGameButton;
	public static Button ExitMenuButton;
	public static Button ExitGameButton;
	public static Button YesExitButton;
	public static Button SaveAndExitButton;

	static GameObject playerPrefab;
	static bool managersMade;

	public static void Load()
	{
		MenuSceneName = (string)Get(Class("Raft_Network"), "MenuSceneName") ?? MenuSceneName;
		GameSceneName = (string)Get(Class("Raft_Network"), "GameSceneName") ?? GameSceneName;
		Host.SetBuildScenes(MenuSceneName, GameSceneName);
		RegisterAssets();
		playerPrefab = PlayerPrefab();
		Host.SceneLoading += OnSceneLoading;
	}

	static void OnSceneLoading(string scene, LoadSceneMode mode)
	{
		List<GameObject> roots = new List<GameObject>();
		if (scene == MenuSceneName)
		{
			roots.Add(MenuCanvas());
		}
		else if (scene == GameSceneName)
		{
			roots.AddRange(GameScene());
		}
		else
		{
			return;
		}
		if (!managersMade)
		{
			managersMade = true;
			roots.AddRange(Managers());
		}
		foreach (GameObject root in roots)
		{
			root.SetActive(true);
		}
	}

	static void RegisterAssets()
	{
		foreach (string mode in new string[] { "Normal", "Easy", "Hardcore", "Creative", "Peaceful" })
		{
			Set(Asset("SO_GameModeValue", "GameModeSO/" + mode), "gameMode", mode);
		}
		string[] startingItems = { "Hook_Plastic", "Hammer", "Axe", "PaintBrush" };
		for (int i = 0; i < startingItems.Length; i++)
		{
			ScriptableObject item = Asset("Item_Base", "IItems/" + startingItems[i]);
			Set(item, "UniqueIndex", i + 1);
			Set(item, "UniqueName", startingItems[i]);
		}
		GameObject model = Prefab("CharacterModel");
		Component modelScript = Add(model, "CharacterModelModifications");
		foreach (string bone in new string[] { "skeletonBone", "headBone", "leftHandItemHolder", "rightHandItemHolder", "cameraHolder", "hatParent" })
		{
			Set(modelScript, bone, Child(model, bone).transform);
		}
		Set(modelScript, "fullBodyMesh", Add<SkinnedMeshRenderer>(Child(model, "Body")));
		Set(modelScript, "armMesh", Add<SkinnedMeshRenderer>(Child(model, "Arms")));
		Set(modelScript, "thirdPersonSettings", Make("ThirdPerson"));
		Set(modelScript, "outfits", new object[0]);
		Set(modelScript, "hairStyles", new object[0]);
		Set(modelScript, "hairMeshes", new object[0]);
		Set(modelScript, "entityColliders", new object[0]);
		Set(modelScript, "incapacitatedCollider", Add<BoxCollider>(model));
		ScriptableObject character = Asset("SO_Character", "SO_Character/Character");
		Set(character, "modelPrefab", modelScript);
	}

	// The managers that come with the first scene and stay.
	static List<GameObject> Managers()
	{
		GameObject network = Root("Raft_Network");
		Add(network, "LoadSceneManager");
		Component raftNetwork = Add(network, "Raft_Network");
		Set(raftNetwork, "playerPrefab", playerPrefab);
		Set(raftNetwork, "connectTimeoutTime", 20f);
		Add(network, "CharacterManager");

		GameObject saveAndLoad = Root("SaveAndLoad");
		Add(saveAndLoad, "SaveAndLoad");

		GameObject settings = Root("Settings");
		Component settingsScript = Add(settings, "Settings");
		GameObject options = Child(settings, "OptionsCanvas", false);
		Set(settingsScript, "optionsCanvas", options);
		GameObject graphics = Child(options, "Graphics");
		Component graphicsBox = Add(graphics, "GraphicsSettingsBox");
		Set(graphicsBox, "FOVSlider", Add<Slider>(graphics));
		Set(settingsScript, "graphicsBox", graphicsBox);
		return new List<GameObject> { network, saveAndLoad, settings };
	}

	static GameObject MenuCanvas()
	{
		GameObject canvas = Root("StartMenuCanvas");
		Add<Canvas>(canvas);
		Add<GraphicRaycaster>(canvas);
		Component startMenu = Add(canvas, "StartMenuScreen");
		Set(startMenu, "versionText", Add<Text>(Child(canvas, "Version")));

		GameObject newGame = Child(canvas, "NewGameBox", false);
		Component newGameBox = Add(newGame, "NewGameBox");
		WorldNameField = Add<InputField>(Child(newGame, "GameName"));
		Set(newGameBox, "inputfield_GameName", WorldNameField);
		Set(newGameBox, "authSettingDropdown", Add<Dropdown>(Child(newGame, "AuthSetting")));
		Set(newGameBox, "toggle_FriendlyFire", Add<Toggle>(Child(newGame, "FriendlyFire")));
		Set(newGameBox, "text_nameFeedback", Add<Text>(Child(newGame, "NameFeedback")));
		Set(newGameBox, "inputfield_Password", Add<InputField>(Child(newGame, "Password")));
		GameObject tabs = Child(newGame, "GameModeTabs");
		Set(newGameBox, "tabGroup", Add(tabs, "TabGroup"));
		CreateGameButton = Button(newGame, "Create", newGameBox, "Button_CreateNewGame");
		Set(newGameBox, "createGameButton", CreateGameButton);

		GameObject join = Child(canvas, "JoinGameBox", false);
		Component joinGameBox = Add(join, "JoinGameBox");
		Set(joinGameBox, "joinGameButton", Add<Button>(Child(join, "Join")));
		GameObject connecting = Child(canvas, "ConnectingBox", false);
		Component connectingBox = Add(connecting, "ConnectingBox");
		Set(connectingBox, "connectingText", Add<Text>(Child(connecting, "Text")));
		Set(connectingBox, "button_ok", Child(connecting, "Ok"));
		Set(connectingBox, "button_cancel", Child(connecting, "Cancel"));
		Set(connectingBox, "joinGameBox", joinGameBox);
		GameObject password = Child(canvas, "JoinPasswordBox", false);
		Component joinPasswordBox = Add(password, "JoinPasswordBox");
		Set(joinPasswordBox, "inputfield_Password", Add<InputField>(Child(password, "Password")));
		Set(joinPasswordBox, "connectingBox", connectingBox);
		Set(joinPasswordBox, "joinGameBox", joinGameBox);
		Set(joinGameBox, "connectingBox", connectingBox);
		Set(joinGameBox, "joinPasswordBox", joinPasswordBox);
		Set(startMenu, "joinGameBox", joinGameBox);

		GameObject character = Child(canvas, "CharacterBox", false);
		Component characterBox = Add(character, "CharacterBox");
		Set(characterBox, "nameInputfield", Add<InputField>(Child(character, "Name")));
		Set(characterBox, "tabGroupCharacter", Add(Child(character, "Characters"), "TabGroup"));
		Set(characterBox, "tabGroupColorScheme", Add(Child(character, "ColorSchemes"), "TabGroup"));
		Set(startMenu, "characterBox", characterBox);

		NewGameButton = Button(canvas, "NewGame", startMenu, "ShowBox", newGameBox);
		ExitMenuButton = Button(canvas, "Exit", startMenu, "ExitApplication");
		return canvas;
	}

	static List<GameObject> GameScene()
	{
		GameObject respawn = Root("RespawnPointBed");
		respawn.tag = "RespawnPointBed";
		respawn.transform.position = new Vector3(0f, 1f, 0f);

		GameObject inventoryParent = Root("InventoryParent");
		inventoryParent.tag = "InventoryParent";
		GameObject inventory = Child(inventoryParent, "PlayerInventory");
		Component playerInventory = Add(inventory, "PlayerInventory");
		Set(playerInventory, "itemNameText", Add<Text>(Child(inventory, "ItemName")));
		Set(playerInventory, "itemDescriptionText", Add<Text>(Child(inventory, "ItemDescription")));
		Set(playerInventory, "itemImage", Add<Image>(Child(inventory, "ItemImage")));
		Add(Child(inventoryParent, "ResearchTable"), "Inventory_ResearchTable");

		GameObject canvas = Root("Canvas");
		Add<Canvas>(canvas);
		Component canvasHelper = Add(canvas, "CanvasHelper");
		Set(canvasHelper, "displayTextManager", Add(Child(canvas, "DisplayTexts"), "DisplayTextManager"));
		Set(canvasHelper, "saveGameIcon", Child(canvas, "SaveIcon", false));
		Set(canvasHelper, "hudParent", Child(canvas, "HUD"));
		GameObject pause = Child(canvas, "PauseMenu");
		Component pauseMenu = Add(pause, "PauseMenu");
		GameObject pausePanel = Child(pause, "PausePanel");
		GameObject buttons = Child(pausePanel, "Buttons");
		GameObject yesNo = Child(pausePanel, "YesNo");
		GameObject savePanel = Child(pausePanel, "Save");
		Set(pauseMenu, "pausePanel", pausePanel);
		Set(pauseMenu, "buttonHolderPanel", buttons);
		Set(pauseMenu, "yesNoPanel", yesNo);
		Set(pauseMenu, "savePanel", savePanel);
		Set(pauseMenu, "yesNoPanelUnstuck", Child(pausePanel, "YesNoUnstuck"));
		Set(pauseMenu, "unstuckPanel", Child(buttons, "Unstuck"));
		Set(pauseMenu, "hostDisconnectedPanel", Child(pausePanel, "HostDisconnected"));
		Set(pauseMenu, "button_save", Button(buttons, "SaveWorld", pauseMenu, "Button_SaveGame"));
		Set(pauseMenu, "text_save", Add<Text>(Child(buttons, "SaveText")));
		Set(pauseMenu, "text_gamemode", Add<Text>(Child(buttons, "GameModeText")));
		Set(pauseMenu, "text_host", Add<Text>(Child(buttons, "HostText")));
		Set(pauseMenu, "button_save_diconnected", Add<Button>(Child(pausePanel, "SaveDisconnected")));
		Set(pauseMenu, "text_save_diconnected", Add<Text>(Child(pausePanel, "SaveDisconnectedText")));
		ExitGameButton = Button(buttons, "ExitApplication", pauseMenu, "ExitApplicationButton");
		YesExitButton = Button(yesNo, "Yes", pauseMenu, "Button_YesExit");
		SaveAndExitButton = Button(savePanel, "SaveAndExit", pauseMenu, "Button_Exit_WithSave");
		Set(canvasHelper, "menus", new object[] { Make("GameMenu", "menuType", "PauseMenu", "menuObjects", new object[] { pausePanel }) });

		GameObject gameManager = Root("GameManager");
		Component gameManagerScript = Add(gameManager, "GameManager");
		foreach (string pivot in new string[] { "lockedPivot", "buoyancyPivot", "raftFollowParent", "raftTransform", "raftColliderParent" })
		{
			Set(gameManagerScript, pivot, Child(gameManager, pivot).transform);
		}

		GameObject network = Root("NetworkManagers");
		Add(network, "NetworkIDManager");
		Add(network, "NetworkUpdateManager");
		Component host = Add(network, "Network_Host");
		Set(host, "waterRoughnessManager", Add(network, "WaterRoughnessManager"));

		GameObject world = Root("WorldManagers");
		Add(world, "WorldManager");
		Add(world, "ObjectSpawnerManager");
		Add(world, "ChunkManager");

		GameObject sceneLoader = Root("SceneLoader");
		Add(sceneLoader, "SceneLoader");
		return new List<GameObject> { respawn, inventoryParent, canvas, gameManager, network, world, sceneLoader };
	}

	// The player Raft_Network spawns: the player's own components on the body, its camera, animator,
	// hands, name tag and tools below it.
	static GameObject PlayerPrefab()
	{
		GameObject player = Prefab("Player");
		Add<CharacterController>(player);
		Component networkPlayer = Add(player, "Network_Player");
		foreach (string script in new string[] { "PlayerStats", "Player", "WaterFloatOxygenBounds", "Pickup", "MovementDeltaTracker", "Unstuck_Tracker", "PlayerFOVManager" })
		{
			Add(player, script);
		}
		if (Add(player, "PersonController") is Behaviour controller)
		{
			controller.enabled = false;
		}
		Set(networkPlayer, "playerPivot", Child(player, "Pivot").transform);
		Set(networkPlayer, "leftHandParent", Child(player, "LeftHand").transform);
		Set(networkPlayer, "rightHandParent", Child(player, "RightHand").transform);
		Set(networkPlayer, "playerNameTextMesh", Add<TextMesh>(Child(Child(player, "NameTag"), "Name")));
		Set(networkPlayer, "localBehaviours", new object[0]);
		Set(networkPlayer, "localObjects", new object[0]);

		GameObject camera = Child(player, "Camera");
		Add<Camera>(camera);
		camera.tag = "MainCamera";
		Add(camera, "FlightCamera");
		Add<Camera>(Child(camera, "HandCamera"));

		GameObject animator = Child(player, "Animator");
		Set(Add(animator, "PlayerAnimator"), "anim", Add<Animator>(animator));

		GameObject tools = Child(player, "Tools");
		foreach (string script in new string[] { "PlayerItemManager", "BlockCreator", "PlayerNetworkManager", "BedComponent", "StorageManager", "PlantManager", "PlayerEquipment", "PlayerBuffManager" })
		{
			Add(Child(tools, script), script);
		}
		return player;
	}
}
