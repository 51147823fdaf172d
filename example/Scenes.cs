using System.Collections.Generic;
using FMODUnity;
using UltimateWater;
using UnityEngine;
using UnityEngine.AzureSky;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static SceneFile;

/*
 * The content of the game's two scenes that its own Awake, Start and Update need, made when the engine
 * loads each scene. The persistent managers (Raft_Network, SaveAndLoad, Settings) come with the scene
 * the game starts in and stay through DontDestroyOnLoadManager. They are not made again with the next
 * scene: a second Raft_Network would be destroyed by its Awake but would still run its OnEnable there
 * (Destroy waits for the end of the frame) and host a single-player game over the running session.
 */
public static class Scenes
{
	public static string MenuSceneName => Raft_Network.MenuSceneName;
	public static string GameSceneName => Raft_Network.GameSceneName;

	// What the user clicks and types (kept for the start's user part).
	public static Button NewGameButton;
	public static InputField WorldNameField;
	public static Button CreateGameButton;
	public static Button ExitMenuButton;
	public static Button ExitGameButton;
	public static Button YesExitButton;
	public static Button SaveAndExitButton;

	static Network_Player playerPrefab;
	static ColliderPrefabEnabler colliderPrefab;
	static bool managersMade;

	public static void Load()
	{
		Host.SetBuildScenes(MenuSceneName, GameSceneName);
		RegisterAssets();
		playerPrefab = PlayerPrefab();
		// A new run in the same process (the tests) makes the managers again and listens once.
		managersMade = false;
		Host.SceneLoading -= OnSceneLoading;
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
		foreach (GameMode mode in new GameMode[] { GameMode.Normal, GameMode.Easy, GameMode.Hardcore, GameMode.Creative, GameMode.Peaceful })
		{
			Asset<SO_GameModeValue>("GameModeSO/" + mode).gameMode = mode;
		}
		string[] items = { "Hook_Plastic", "Hammer", "Axe", "PaintBrush", "Block_Foundation" };
		Item_Base item = null;
		for (int i = 0; i < items.Length; i++)
		{
			item = Asset<Item_Base>("IItems/" + items[i]);
			item.UniqueIndex = i + 1;
			item.UniqueName = items[i];
		}
		// The foundation of the new raft's first four blocks.
		Block foundation = Add<Block>(Prefab("Block_Foundation"));
		foundation.buildableItem = item;
		item.settings_buildable.blockPrefabs = new Block[] { foundation };

		GameObject model = Prefab("CharacterModel");
		CharacterModelModifications modelScript = Add<CharacterModelModifications>(model);
		modelScript.skeletonBone = Child(model, "Skeleton").transform;
		modelScript.headBone = Child(model, "Head").transform;
		modelScript.leftHandItemHolder = Child(model, "LeftHandItemHolder").transform;
		modelScript.rightHandItemHolder = Child(model, "RightHandItemHolder").transform;
		modelScript.cameraHolder = Child(model, "CameraHolder").transform;
		modelScript.hatParent = Child(model, "HatParent").transform;
		modelScript.fullBodyMesh = Add<SkinnedMeshRenderer>(Child(model, "Body"));
		Set(modelScript, "armMesh", Add<SkinnedMeshRenderer>(Child(model, "Arms")));
		Set(modelScript, "fullBodyMeshHazmat", Child(model, "BodyHazmat", false));
		Set(modelScript, "armMeshHazmat", Child(model, "ArmsHazmat", false));
		modelScript.incapacitatedCollider = Add<BoxCollider>(model);
		Asset<SO_Character>("SO_Character/Character").modelPrefab = modelScript;

		colliderPrefab = Add<ColliderPrefabEnabler>(Prefab("ColliderPrefabEnabler"));
		Set(colliderPrefab, "collider", Add<SphereCollider>(colliderPrefab.gameObject));
	}

	// The managers that come with the first scene and stay.
	static List<GameObject> Managers()
	{
		GameObject network = Root("Raft_Network");
		Add<LoadSceneManager>(network);
		Raft_Network raftNetwork = Add<Raft_Network>(network);
		raftNetwork.playerPrefab = playerPrefab;
		raftNetwork.connectTimeoutTime = 20f;
		Add<CharacterManager>(network);
		Add<CoroutineManager>(network);

		GameObject saveAndLoad = Root("SaveAndLoad");
		Add<SaveAndLoad>(saveAndLoad);

		GameObject settings = Root("Settings");
		Settings settingsScript = Add<Settings>(settings);
		GameObject options = Child(settings, "OptionsCanvas", false);
		Set(settingsScript, "optionsCanvas", options);
		settingsScript.graphicsBox = Add<GraphicsSettingsBox>(Child(options, "Graphics"));
		Controls(settingsScript.graphicsBox);
		settingsScript.graphicsBox.postEffects = ScriptableObject.CreateInstance<PostProcessingProfile>();
		settingsScript.controls = Add<ControlsSettingsBox>(Child(options, "Controls"));
		Controls(settingsScript.controls);
		// Settings wakes first: a join given on the command line (Raft_Network's Awake) sends its build id.
		return new List<GameObject> { settings, network, saveAndLoad };
	}

	static GameObject MenuCanvas()
	{
		GameObject canvas = Root("StartMenuCanvas");
		Add<Canvas>(canvas);
		Add<GraphicRaycaster>(canvas);
		StartMenuScreen startMenu = Add<StartMenuScreen>(canvas);
		Set(startMenu, "versionText", Add<Text>(Child(canvas, "Version")));

		GameObject newGame = Child(canvas, "NewGameBox", false);
		NewGameBox newGameBox = Add<NewGameBox>(newGame);
		WorldNameField = Add<InputField>(Child(newGame, "GameName"));
		Set(newGameBox, "inputfield_GameName", WorldNameField);
		Set(newGameBox, "authSettingDropdown", Add<Dropdown>(Child(newGame, "AuthSetting")));
		Set(newGameBox, "toggle_FriendlyFire", Add<Toggle>(Child(newGame, "FriendlyFire")));
		Set(newGameBox, "text_nameFeedback", Add<Text>(Child(newGame, "NameFeedback")));
		Set(newGameBox, "inputfield_Password", Add<InputField>(Child(newGame, "Password")));
		Set(newGameBox, "tabGroup", Add<TabGroup>(Child(newGame, "GameModeTabs")));
		CreateGameButton = Button(newGame, "Create", newGameBox.Button_CreateNewGame);
		Set(newGameBox, "createGameButton", CreateGameButton);

		GameObject join = Child(canvas, "JoinGameBox", false);
		JoinGameBox joinGameBox = Add<JoinGameBox>(join);
		Set(joinGameBox, "joinGameButton", Add<Button>(Child(join, "Join")));
		ScrollRect games = Add<ScrollRect>(Child(join, "Games"));
		games.content = Add<RectTransform>(Child(games.gameObject, "Content"));
		Set(joinGameBox, "scrollRect", games);
		Set(joinGameBox, "noGamesFoundsText", Child(join, "NoGamesFound"));
		GameObject selection = Prefab("JoinGame_Selection");
		JoinGame_Selection selectionScript = Add<JoinGame_Selection>(selection);
		Set(selectionScript, "text_GameName", Add<Text>(Child(selection, "GameName")));
		Set(selectionScript, "image_Avatar", Add<Image>(Child(selection, "Avatar")));
		Set(selectionScript, "image_passwordLock", Add<Image>(Child(selection, "PasswordLock")));
		selectionScript.image_selection = Child(selection, "Selected", false);
		Set(joinGameBox, "gameSelectionPrefab", selectionScript);
		GameObject connecting = Child(canvas, "ConnectingBox", false);
		ConnectingBox connectingBox = Add<ConnectingBox>(connecting);
		connectingBox.connectingText = Add<Text>(Child(connecting, "Text"));
		connectingBox.button_ok = Child(connecting, "Ok");
		Set(connectingBox, "button_cancel", Child(connecting, "Cancel"));
		Set(connectingBox, "joinGameBox", joinGameBox);
		GameObject password = Child(canvas, "JoinPasswordBox", false);
		JoinPasswordBox joinPasswordBox = Add<JoinPasswordBox>(password);
		Set(joinPasswordBox, "inputfield_Password", Add<InputField>(Child(password, "Password")));
		Set(joinPasswordBox, "connectingBox", connectingBox);
		Set(joinPasswordBox, "joinGameBox", joinGameBox);
		joinGameBox.connectingBox = connectingBox;
		Set(joinGameBox, "joinPasswordBox", joinPasswordBox);
		startMenu.joinGameBox = joinGameBox;

		GameObject character = Child(canvas, "CharacterBox", false);
		CharacterBox characterBox = Add<CharacterBox>(character);
		Set(characterBox, "nameInputfield", Add<InputField>(Child(character, "Name")));
		characterBox.tabGroupCharacter = Add<TabGroup>(Child(character, "Characters"));
		Set(characterBox, "tabGroupColorScheme", Add<TabGroup>(Child(character, "ColorSchemes")));
		Set(startMenu, "characterBox", characterBox);

		NewGameButton = Button(canvas, "NewGame", () => startMenu.ShowBox(newGameBox));
		ExitMenuButton = Button(canvas, "Exit", startMenu.ExitApplication);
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
		PlayerInventory playerInventory = Add<PlayerInventory>(inventory);
		playerInventory.itemNameText = Add<Text>(Child(inventory, "ItemName"));
		playerInventory.itemDescriptionText = Add<Text>(Child(inventory, "ItemDescription"));
		playerInventory.itemImage = Add<Image>(Child(inventory, "ItemImage"));
		playerInventory.gridLayoutGroup = Add<GridLayoutGroup>(inventory);
		Add<Inventory_ResearchTable>(Child(inventoryParent, "ResearchTable"));

		GameObject canvas = Root("Canvas");
		Add<Canvas>(canvas);
		CanvasHelper canvasHelper = Add<CanvasHelper>(canvas);
		canvasHelper.displayTextManager = Add<DisplayTextManager>(Child(canvas, "DisplayTexts"));
		Set(canvasHelper, "saveGameIcon", Child(canvas, "SaveIcon", false));
		GameObject hud = Child(canvas, "HUD");
		Set(canvasHelper, "hudParent", hud);
		canvasHelper.healthSlider = StatSlider(hud, "Health");
		canvasHelper.hungerSlider = StatSlider(hud, "Hunger");
		canvasHelper.thirstSlider = StatSlider(hud, "Thirst");
		canvasHelper.bonusHealthSlider = StatSlider(hud, "BonusHealth");
		canvasHelper.bonusHungerSlider = StatSlider(hud, "BonusHunger");
		canvasHelper.bonusThirstSlider = StatSlider(hud, "BonusThirst");
		canvasHelper.bonusHealthBackground = Child(hud, "BonusHealthBackground", false);
		canvasHelper.bonusHungerBackground = Child(hud, "BonusHungerBackground", false);
		canvasHelper.bonusThirstBackground = Child(hud, "BonusThirstBackground", false);
		GameObject hotbar = Child(hud, "Hotbar");
		Hotbar hotbarScript = Add<Hotbar>(hotbar);
		hotbarScript.hotbarSelectionTransform = Add<RectTransform>(Child(hotbar, "Selection"));
		for (int i = 0; i < 10; i++)
		{
			Slot slot = Add<Slot>(Child(hotbar, "Slot" + i));
			Add<RectTransform>(slot.gameObject);
			slot.slotType = SlotType.Hotbar;
			slot.textComponent = Add<Text>(Child(slot.gameObject, "Amount"));
		}
		Add<InventoryPickup>(Child(hud, "InventoryPickup"));
		Add<CraftingMenu>(Child(canvas, "CraftingMenu"));
		Add<BuildMenu>(Child(canvas, "BuildMenu"));

		GameObject pause = Child(canvas, "PauseMenu");
		PauseMenu pauseMenu = Add<PauseMenu>(pause);
		GameObject pausePanel = Child(pause, "PausePanel");
		GameObject buttons = Child(pausePanel, "Buttons");
		GameObject yesNo = Child(pausePanel, "YesNo");
		GameObject savePanel = Child(pausePanel, "Save");
		pauseMenu.pausePanel = pausePanel;
		Set(pauseMenu, "buttonHolderPanel", buttons);
		Set(pauseMenu, "yesNoPanel", yesNo);
		Set(pauseMenu, "savePanel", savePanel);
		Set(pauseMenu, "yesNoPanelUnstuck", Child(pausePanel, "YesNoUnstuck"));
		Set(pauseMenu, "unstuckPanel", Child(buttons, "Unstuck"));
		Set(pauseMenu, "hostDisconnectedPanel", Child(pausePanel, "HostDisconnected"));
		Set(pauseMenu, "button_save", Button(buttons, "SaveWorld", pauseMenu.Button_SaveGame));
		Set(pauseMenu, "text_save", Add<Text>(Child(buttons, "SaveText")));
		Set(pauseMenu, "text_gamemode", Add<Text>(Child(buttons, "GameModeText")));
		Set(pauseMenu, "text_host", Add<Text>(Child(buttons, "HostText")));
		Set(pauseMenu, "button_save_diconnected", Add<Button>(Child(pausePanel, "SaveDisconnected")));
		Set(pauseMenu, "text_save_diconnected", Add<Text>(Child(pausePanel, "SaveDisconnectedText")));
		ExitGameButton = Button(buttons, "ExitApplication", pauseMenu.ExitApplicationButton);
		YesExitButton = Button(yesNo, "Yes", pauseMenu.Button_YesExit);
		SaveAndExitButton = Button(savePanel, "SaveAndExit", pauseMenu.Button_Exit_WithSave);
		Set(canvasHelper, "menus", new List<GameMenu> { new GameMenu { menuType = MenuType.PauseMenu, menuObjects = new List<GameObject> { pausePanel } } });

		GameObject gameManager = Root("GameManager");
		GameManager gameManagerScript = Add<GameManager>(gameManager);
		gameManagerScript.trackOnLaunchgameEvent = AnalyticsEvent.LAUNCHGAME;

		GameObject network = Root("NetworkManagers");
		Add<NetworkIDManager>(network);
		Add<NetworkUpdateManager>(network);
		Network_Host host = Add<Network_Host>(network);
		Add<Network_Host_Entities>(network);

		// The raft: it floats on its buoyancy points, turning its pivot, which carries the locked pivot that
		// the blocks and players on board are parented to.
		GameObject raft = Root("Raft");
		Raft raftScript = Add<Raft>(raft);
		Set(raftScript, "body", Add<Rigidbody>(raft));
		RaftBounds raftBounds = Add<RaftBounds>(raft);
		Add<RaftCollisionManager>(raft);
		Add<RaftWeightManager>(raft);
		Add<RaftVelocityManager>(raft);
		Buoyancy buoyancy = Add<Buoyancy>(raft);
		Set(buoyancy, "raftBounds", raftBounds);
		GameObject rotatePivot = Child(raft, "BuoyancyPivot");
		GameObject lockedPivot = Child(rotatePivot, "LockedPivot");
		Set(buoyancy, "rotatePivot", rotatePivot.transform);
		Set(buoyancy, "lockedPivot", lockedPivot.transform);
		Vector3[] points = { Vector3.left, Vector3.right, Vector3.forward, Vector3.back, Vector3.zero };
		string[] pointNames = { "pointL", "pointR", "pointT", "pointB", "pointC" };
		for (int i = 0; i < points.Length; i++)
		{
			GameObject point = Child(raft, pointNames[i]);
			point.transform.localPosition = points[i];
			Set(buoyancy, pointNames[i], point.transform);
		}
		Set(raftScript, "buoyancy", buoyancy);
		Set(raftScript, "eventEmitter_idle", Add<StudioEventEmitter>(Child(raft, "IdleSound")));
		host.raft = raftScript;
		host.raftCollisionManager = raft.GetComponent<RaftCollisionManager>();
		gameManagerScript.raftTransform = raft.transform;
		gameManagerScript.buoyancyPivot = rotatePivot.transform;
		gameManagerScript.lockedPivot = lockedPivot.transform;
		gameManagerScript.raftFollowParent = Child(raft, "FollowParent").transform;
		gameManagerScript.raftColliderParent = Child(lockedPivot, "Colliders").transform;

		GameObject world = Root("WorldManagers");
		host.worldManager = Add<WorldManager>(world);
		Add<ObjectSpawnerManager>(world);
		Add<ChunkManager>(world);
		Add<TreasurePointManager>(world);
		host.worldShiftManager = Add<WorldShiftManager>(world);
		Add<AzureSkyController>(Child(world, "Sky"));
		GameObject water = Child(world, "Water");
		Add<Water>(water);
		Add<Network_Water>(water);
		Add<WaterProfileBlend>(water);
		GameObject weather = Child(world, "Weather");
		WeatherManager weatherManager = Add<WeatherManager>(weather);
		Add<WaterRoughnessManager>(weather);
		Weather calm = Add<Weather>(Child(weather, "Calm"));
		calm.so_weather = ScriptableObject.CreateInstance<SO_Weather>();
		Set(calm.so_weather, "weatherDuration", new Interval_Float(5f, 10f));
		Set(weatherManager, "startingWeather", calm);
		Randomizer weathers = new Randomizer { items = new RandomItem[] { new RandomItem { obj = calm } } };
		Set(weatherManager, "weatherPools", new List<WeatherPool> { new WeatherPool { poolType = WeatherPoolType.Default, randomizer = weathers } });

		// The pooled particle systems other players' splashes play from.
		GameObject pools = Root("Pools");
		Add<ParticleManager>(pools);
		ObjectPool splashes = new ObjectPool { name = "WaterSplash_Player" };
		GameObject splash = Prefab("WaterSplash_Player");
		Add<ParticleSystem>(splash);
		Set(splashes, "objectPrefab", splash);
		Set(splashes, "initialPoolSize", 4);
		Add<PoolManager>(pools).objectPools.Add(splashes);

		GameObject sceneLoader = Root("SceneLoader");
		Add<SceneLoader>(sceneLoader);
		// Awake order: what an Awake finds (FindObjectOfType, tags) wakes first.
		return new List<GameObject> { canvas, world, raft, inventoryParent, respawn, gameManager, network, pools, sceneLoader };
	}

	static UISlider_Stat StatSlider(GameObject parent, string name)
	{
		GameObject go = Child(parent, name);
		UISlider_Stat slider = Add<UISlider_Stat>(go);
		slider.sliderTransform = Add<RectTransform>(go);
		Set(slider, "sliderComponent", Add<Slider>(go));
		return slider;
	}

	// The player Raft_Network spawns: the player's own components on the body, its stats, sounds, camera,
	// animator, hands, name tag and tools below it.
	static Network_Player PlayerPrefab()
	{
		GameObject player = Prefab("Player");
		CharacterController characterController = Add<CharacterController>(player);
		Network_Player networkPlayer = Add<Network_Player>(player);
		PlayerStats stats = Add<PlayerStats>(player);
		Player playerScript = Add<Player>(player);
		playerScript.characterControllerCollider = characterController;
		playerScript.mouseLookXScript = Add<MouseLook>(player);
		playerScript.mouseLookXScript.axes = MouseLook.RotationAxes.MouseX;
		Add<WaterFloatOxygenBounds>(player);
		Add<Pickup>(player);
		Add<MovementDeltaTracker>(player);
		Add<Unstuck_Tracker>(player);
		Add<PlayerFOVManager>(player);
		PersonController controller = Add<PersonController>(player);
		controller.enabled = false;
		networkPlayer.playerPivot = Child(player, "Pivot").transform;
		networkPlayer.leftHandParent = Child(player, "LeftHand").transform;
		networkPlayer.rightHandParent = Child(player, "RightHand").transform;
		GameObject nameTag = Child(player, "NameTag");
		Set(networkPlayer, "nameBillboard", Add<BillboardObject>(nameTag));
		networkPlayer.playerNameTextMesh = Add<TextMesh>(Child(nameTag, "Name"));

		GameObject statsObject = Child(player, "Stats");
		stats.stat_health = Add<Stat_Health>(Child(statsObject, "Health"));
		stats.stat_BonusHealth = Add<Stat_Health>(Child(statsObject, "BonusHealth"));
		stats.stat_hunger = BonusStat(statsObject, "Hunger");
		stats.stat_thirst = BonusStat(statsObject, "Thirst");
		stats.stat_oxygen = Add<Stat_Oxygen>(Child(statsObject, "Oxygen"));
		GameObject sounds = Child(player, "Sounds");
		foreach (string emitter in new string[] { "Damaged", "Drowning", "Thirsty", "Hungry", "LowBreath" })
		{
			Set(stats, "eventEmitter_" + emitter, Add<StudioEventEmitter>(Child(sounds, emitter)));
		}
		foreach (string emitter in new string[] { "footstep", "swim", "fall3D", "fall2D" })
		{
			Set(controller, "eventEmitter_" + emitter, Add<StudioEventEmitter>(Child(sounds, emitter)));
		}
		controller.terrainRaycaster = Add<Terrain_GroundRaycaster>(Child(player, "GroundRaycaster"));

		GameObject camera = Child(player, "Camera");
		Add<Camera>(camera);
		camera.tag = "MainCamera";
		networkPlayer.cameraBobAnimator = Add<Animator>(camera);
		Add<FlightCamera>(camera);
		playerScript.mouseLookYScript = Add<MouseLook>(networkPlayer.playerPivot.gameObject);
		playerScript.mouseLookYScript.axes = MouseLook.RotationAxes.MouseY;
		playerScript.mouseLookYCameraScript = Add<MouseLook>(camera);
		playerScript.mouseLookYCameraScript.axes = MouseLook.RotationAxes.MouseY;
		Add<Camera>(Child(camera, "HandCamera"));

		GameObject animator = Child(player, "Animator");
		Add<PlayerAnimator>(animator).anim = Add<Animator>(animator);

		GameObject tools = Child(player, "Tools");
		Add<PlayerItemManager>(Child(tools, "PlayerItemManager"));
		Set(Add<BlockCreator>(Child(tools, "BlockCreator")), "colliderPrefabEnablerPrefab", colliderPrefab);
		Add<PlayerNetworkManager>(Child(tools, "PlayerNetworkManager"));
		Add<BedComponent>(Child(tools, "BedComponent"));
		Add<StorageManager>(Child(tools, "StorageManager"));
		Add<PlantManager>(Child(tools, "PlantManager"));
		Add<CarryingComponent>(Child(tools, "CarryingComponent"));
		Set(Add<RessurectComponent>(Child(tools, "RessurectComponent")), "playerNetwork", networkPlayer);
		Set(Add<PlayerEquipment>(Child(tools, "PlayerEquipment")), "playerNetwork", networkPlayer);
		PlayerBuffManager buffManager = Add<PlayerBuffManager>(Child(tools, "PlayerBuffManager"));
		buffManager.player = networkPlayer;
		Set(buffManager, "entity", stats);
		stats.buffManager = buffManager;
		Set(Add<HazmatSuit>(Child(tools, "HazmatSuit")), "playerNetwork", networkPlayer);
		return networkPlayer;
	}

	static Stat_Bonus_Consumable BonusStat(GameObject parent, string name)
	{
		GameObject go = Child(parent, name);
		Stat_Bonus_Consumable stat = Add<Stat_Bonus_Consumable>(go);
		stat.Normal = Add<Stat_Consumable>(Child(go, "Normal"));
		stat.Bonus = Add<Stat_Consumable>(Child(go, "Bonus"));
		return stat;
	}
}
