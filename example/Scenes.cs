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

	// The backpack's slots in the inventory, all opened by the start's backpack.
	const int BackpackSlots = 10;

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
			SO_GameModeValue value = Asset<SO_GameModeValue>("GameModeSO/" + mode);
			value.gameMode = mode;
			// A tamed animal's hunger timer, in seconds: full for ten minutes, ten more a meal.
			value.domesticVariables.startHunger = 600f;
			value.domesticVariables.hungerGain = 600f;
			value.domesticVariables.starveTime = 60f;
			// The creative-mode freedoms.
			bool creative = mode == GameMode.Creative;
			value.playerSpecificVariables.alwaysHealthy = creative;
			value.playerSpecificVariables.allowNoclip = creative;
			value.playerSpecificVariables.giveStartingItems = creative;
			value.playerSpecificVariables.unlimitedResources = creative;
			value.playerSpecificVariables.learnAllRecipiesAtStart = creative;
			value.playerSpecificVariables.recieveFallDamage = !creative;
		}
		// Numbered as the game's code knows them (2 the foundation, 549 the electric zipline tool); the
		// others take numbers the code gives no meaning. The worn ones are those the code equips by name.
		string[] items = { "Hook_Plastic", "Hammer", "Axe", "PaintBrush", "DevHat", "Backpack_Advanced", "ZiplineTool_Electric", "Block_Foundation" };
		int[] indices = { 3, 4, 5, 7, 9, 10, 549, 2 };
		EquipSlotType[] worn = { EquipSlotType.None, EquipSlotType.None, EquipSlotType.None, EquipSlotType.None, EquipSlotType.Head, EquipSlotType.Backpack, EquipSlotType.ZiplineTool, EquipSlotType.None };
		Item_Base item = null;
		for (int i = 0; i < items.Length; i++)
		{
			item = Asset<Item_Base>("IItems/" + items[i]);
			item.UniqueIndex = indices[i];
			item.UniqueName = items[i];
			item.settings_equipment.EquipType = worn[i];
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
		Child(modelScript.hatParent.gameObject, "DevHat", false);
		Child(model, "Backpack_Advanced", false);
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
		return new List<GameObject> { network, saveAndLoad, settings };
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
		// The slots beyond the hotbar: the pockets, the backpack's and the equip slots.
		for (int i = 0; i < 20 + BackpackSlots + 6; i++)
		{
			GameObject slotObject = Child(inventory, "Slot" + i);
			Slot slot = i < 20 + BackpackSlots ? Add<Slot>(slotObject) : Add<Slot_Equip>(slotObject);
			Add<RectTransform>(slotObject);
			slot.slotType = i < 20 ? SlotType.Normal : i < 20 + BackpackSlots ? SlotType.Backpack : SlotType.Equipment;
			slot.textComponent = Add<Text>(Child(slotObject, "Amount"));
		}

		// The research menu: a row per recipe with its ingredients, a tile per ingredient, and the slot each
		// placed table adds to its grid.
		GameObject research = Child(inventoryParent, "ResearchTable");
		Inventory_ResearchTable researchTable = Add<Inventory_ResearchTable>(research);
		researchTable.gridLayoutGroup = Add<GridLayoutGroup>(Child(research, "Slots"));
		GameObject researchSlot = Prefab("ResearchSlot");
		Add<RectTransform>(researchSlot);
		Add<Slot>(researchSlot).textComponent = Add<Text>(Child(researchSlot, "Amount"));
		researchTable.slotPrefab = researchSlot;
		GameObject row = Prefab("ResearchMenuItem");
		ResearchMenuItem rowScript = Add<ResearchMenuItem>(row);
		Add<RectTransform>(row);
		Set(rowScript, "itemImage", Add<Image>(Child(row, "Image")));
		Set(rowScript, "backgroundImage", Add<Image>(Child(row, "Background")));
		Set(rowScript, "bingoParent", Add<RectTransform>(Child(row, "Bingos")));
		Set(rowScript, "learnButton", Add<Button>(Child(row, "Learn")));
		Set(rowScript, "learnedText", Add<Text>(Child(row, "Learned")));
		Set(rowScript, "canvasgroup", Add<CanvasGroup>(row));
		GameObject bingo = Prefab("BingoMenuItem");
		Add<RectTransform>(bingo);
		BingoMenuItem bingoScript = Add<BingoMenuItem>(bingo);
		Set(bingoScript, "itemImage", Add<Image>(Child(bingo, "Image")));
		Set(bingoScript, "researchCheckbox", Child(bingo, "Check"));
		Set(rowScript, "bingoItemPrefab", bingoScript);
		Set(researchTable, "menuItemPrefab", rowScript);
		GameObject tile = Prefab("AvaialableResearchItem");
		Add<RectTransform>(tile);
		AvaialableResearchItem tileScript = Add<AvaialableResearchItem>(tile);
		Set(tileScript, "image", Add<Image>(Child(tile, "Image")));
		Set(tileScript, "canvasGroup", Add<CanvasGroup>(tile));
		Set(researchTable, "availableItemPrefab", tileScript);
		Set(researchTable, "content", Add<RectTransform>(Child(research, "Rows")));
		Set(researchTable, "researchItemContent", Add<RectTransform>(Child(research, "Tiles")));
		Set(researchTable, "researchButton", Button(research, "Research", researchTable.ResearchButton));
		Set(researchTable, "researchedText", Add<Text>(Child(research, "Researched")));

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
		player.tag = "Player";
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
		// A new player has no bonus, as respawning leaves none.
		Set(stats.stat_BonusHealth, "startValue", 0f);
		stats.stat_hunger = BonusStat(statsObject, "Hunger");
		stats.stat_thirst = BonusStat(statsObject, "Thirst");
		stats.stat_oxygen = Add<Stat_Oxygen>(Child(statsObject, "Oxygen"));
		Set(stats.stat_oxygen, "personController", controller);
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

		// The zipline rider with its tool models, sounds and particles.
		GameObject zipline = Child(player, "ZiplinePlayer");
		ZiplinePlayer ziplinePlayer = Add<ZiplinePlayer>(zipline);
		ziplinePlayer.buildZiplineRenderer = Add<LineRenderer>(zipline);
		Set(ziplinePlayer, "attachPlayerScript", Add<AttachPlayer>(zipline));
		Set(ziplinePlayer, "ziplineTool", Child(zipline, "Tool", false));
		Set(ziplinePlayer, "ziplineToolEletric", Child(zipline, "ToolElectric", false));
		Set(ziplinePlayer, "ziplineToolPivot", Child(zipline, "ToolPivot").transform);
		Set(ziplinePlayer, "ziplineElectricToolPivot", Child(zipline, "ElectricToolPivot").transform);
		Set(ziplinePlayer, "ziplineSpeedAcceleration", new Interval_Float(2f, 10f));
		Set(ziplinePlayer, "ziplineSlackInterval", new Interval_Float(0f, 1f));
		Set(ziplinePlayer, "eventEmitter_Zipline", new StudioEventEmitterSustain { eventEmitter = Add<StudioEventEmitter>(Child(sounds, "Zipline")) });
		Set(ziplinePlayer, "eventEmitter_ZiplineMotor", Add<StudioEventEmitter>(Child(sounds, "ZiplineMotor")));
		Set(ziplinePlayer, "particles_FP", Add<ParticleSystem>(Child(zipline, "ParticlesFP")));
		Set(ziplinePlayer, "particles_TP", Add<ParticleSystem>(Child(zipline, "ParticlesTP")));
		Set(ziplinePlayer, "particleEmissionCurve", AnimationCurve.Linear(0f, 0f, 10f, 1f));

		GameObject animator = Child(player, "Animator");
		Add<PlayerAnimator>(animator).anim = Add<Animator>(animator);

		GameObject tools = Child(player, "Tools");
		Add<PlayerItemManager>(Child(tools, "PlayerItemManager"));
		BlockCreator blockCreator = Add<BlockCreator>(Child(tools, "BlockCreator"));
		Set(blockCreator, "colliderPrefabEnablerPrefab", colliderPrefab);
		foreach (string particles in new string[] { "blockBuildParticles", "blockBuildParticlesPlaceable", "blockBreakParticles" })
		{
			Set(blockCreator, particles, Add<ParticleSystem>(Child(blockCreator.gameObject, particles)));
		}
		Add<PlayerNetworkManager>(Child(tools, "PlayerNetworkManager"));
		Add<BedComponent>(Child(tools, "BedComponent"));
		Add<StorageManager>(Child(tools, "StorageManager"));
		Add<PlantManager>(Child(tools, "PlantManager"));
		Add<CarryingComponent>(Child(tools, "CarryingComponent"));
		RessurectComponent ressurect = Add<RessurectComponent>(Child(tools, "RessurectComponent"));
		Set(ressurect, "playerNetwork", networkPlayer);
		// Where a carried player is held: before the camera in first person, before the body as others see it.
		Set(ressurect, "firstPersonCarryTransform", Child(camera, "CarryPoint").transform);
		Set(ressurect, "thirdPersonCarryTransform", Child(player, "CarryPoint").transform);
		GameObject equipment = Child(tools, "PlayerEquipment");
		Set(Add<PlayerEquipment>(equipment), "playerNetwork", networkPlayer);
		// The pieces worn in the equip slots, each showing a model of its own on the character.
		Wearable<Equipment_Hat>(equipment, "DevHat");
		Wearable<Equipment_Backpack>(equipment, "Backpack_Advanced").extraBackpackSlots = BackpackSlots;
		Add<Equipment_Model>(Child(equipment, "ZiplineTool_Electric")).equipableItem = Resources.Load<Item_Base>("IItems/ZiplineTool_Electric");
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
		Set(stat.Bonus, "startValue", 0f);
		return stat;
	}

	// A worn piece for the start's item of that name; others see it on the character (its model of that name).
	static T Wearable<T>(GameObject parent, string name) where T : Equipment_Model
	{
		T piece = Add<T>(Child(parent, name));
		piece.equipableItem = Resources.Load<Item_Base>("IItems/" + name);
		piece.sendNetworkInfo = true;
		Set(piece, "getModelByName", true);
		Set(piece, "remoteModelName", name);
		return piece;
	}
}
