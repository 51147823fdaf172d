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

	// The game modes the start gives values, each a tab in the new game box.
	static readonly GameMode[] GameModes = { GameMode.Normal, GameMode.Easy, GameMode.Hardcore, GameMode.Creative, GameMode.Peaceful };

	// The backpack's slots in the inventory, all opened by the start's backpack.
	const int BackpackSlots = 10;

	static Network_Player playerPrefab;
	static ColliderPrefabEnabler colliderPrefab;
	static bool managersMade;
	static SO_ItemYield eggYield;
	static Item_Base[] paints;
	static SO_ColorValue[] colours;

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
			roots.AddRange(LastingManagers());
		}
		foreach (GameObject root in roots)
		{
			root.SetActive(true);
		}
	}

	static void RegisterAssets()
	{
		foreach (GameMode mode in GameModes)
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
			// Only hardcore leaves the dead no respawn of their own.
			value.playerSpecificVariables.canSurrender = mode != GameMode.Hardcore;
		}
		// Numbered as the game's code knows them (2 the foundation, 549 the electric zipline tool); the
		// others take numbers the code gives no meaning. The worn ones are those the code equips by name.
		string[] items = { "Hook_Plastic", "Hammer", "Axe", "PaintBrush", "DevHat", "Backpack_Advanced", "ZiplineTool_Electric", "Plank", "Scrap", "MetalDetector", "Shovel", "Block_Foundation" };
		int[] indices = { 3, 4, 5, 7, 9, 10, 549, 22, 23, 24, 25, 2 };
		EquipSlotType[] worn = { EquipSlotType.None, EquipSlotType.None, EquipSlotType.None, EquipSlotType.None, EquipSlotType.Head, EquipSlotType.Backpack, EquipSlotType.ZiplineTool, EquipSlotType.None, EquipSlotType.None, EquipSlotType.None, EquipSlotType.None, EquipSlotType.None };
		Item_Base item = null;
		for (int i = 0; i < items.Length; i++)
		{
			item = Asset<Item_Base>("IItems/" + items[i]);
			item.UniqueIndex = indices[i];
			item.UniqueName = items[i];
			item.settings_equipment.EquipType = worn[i];
		}
		// The start's tools are held in the hands and wear with use.
		foreach (string tool in new string[] { "Hook_Plastic", "Hammer", "Axe", "PaintBrush", "MetalDetector", "Shovel" })
		{
			Item_Base toolItem = Resources.Load<Item_Base>("IItems/" + tool);
			toolItem.settings_usable.isUsable = true;
			toolItem.settings_Inventory.Stackable = false;
			toolItem.settings_Inventory.StackSize = 1;
			toolItem.MaxUses = 100;
		}
		Resources.Load<Item_Base>("IItems/ZiplineTool_Electric").MaxUses = 100;
		Resources.Load<Item_Base>("IItems/Hook_Plastic").settings_usable.AnimationOnSelect = PlayerAnimation.Index_2_Hook;
		// The hammer's materials, each costing one of itself (a recipe crafted nowhere): a plank repairs a
		// foundation, scrap reinforces one.
		foreach (string material in new string[] { "Plank", "Scrap" })
		{
			Item_Base materialItem = Resources.Load<Item_Base>("IItems/" + material);
			materialItem.settings_recipe.NewCost = new CostMultiple[] { new CostMultiple { items = new Item_Base[] { materialItem }, amount = 1 } };
			materialItem.settings_recipe.CraftingCategory = CraftingCategory.Hidden;
		}
		// The foundation of the new raft's first four blocks; reinforced, it shows its armoured mesh.
		Block_Foundation foundation = Add<Block_Foundation>(Prefab("Block_Foundation"));
		foundation.buildableItem = item;
		item.settings_buildable.blockPrefabs = new Block[] { foundation };
		// It takes paint on its mesh, and the brush's ray finds it on the block layer.
		item.settings_buildable.Paintable = true;
		foundation.gameObject.layer = LayerMask.NameToLayer("Block");
		BoxCollider body = Add<BoxCollider>(foundation.gameObject);
		Add<OccupyingComponent>(foundation.gameObject);
		// Built with the hammer for two planks (crafted nowhere), on a free place: its box tells a ghost
		// that overlaps another block.
		item.settings_recipe.NewCost = new CostMultiple[] { new CostMultiple { items = new Item_Base[] { Resources.Load<Item_Base>("IItems/Plank") }, amount = 2 } };
		item.settings_recipe.CraftingCategory = CraftingCategory.Hidden;
		Add<AdvancedCollision>(foundation.gameObject);
		// Its build quads: a plate on the sea at each side, where the next foundation goes, aimed at from
		// the deck; the ghost stands upright on it. The ghost's colliders are off.
		foundation.perpendicularAxis = Axis.Y;
		SO_BlockQuadType quadType = ScriptableObject.CreateInstance<SO_BlockQuadType>();
		quadType.acceptableBlockTypes.Add(item);
		List<Collider> colliders = new List<Collider> { body };
		foreach (Vector3 side in new Vector3[] { Vector3.left, Vector3.right, Vector3.forward, Vector3.back })
		{
			GameObject quadObject = Child(foundation.gameObject, "BuildQuad");
			quadObject.layer = LayerMask.NameToLayer("BuildQuad");
			quadObject.transform.localPosition = side * BlockCreator.BlockSize;
			BoxCollider plate = Add<BoxCollider>(quadObject);
			plate.size = new Vector3(BlockCreator.BlockSize, 0.1f, BlockCreator.BlockSize);
			colliders.Add(plate);
			BlockQuad quad = Add<BlockQuad>(quadObject);
			quad.quadType = quadType;
			quad.snapToQuadRotation = true;
			quad.acceptableBuildSides = new BlockSurface[] { new BlockSurface { surfaceType = SurfaceType.All, dpsType = DPS.Default } };
		}
		foundation.onoffColliders = colliders.ToArray();
		GameObject mesh = Child(foundation.gameObject, "Mesh");
		foundation.meshRenderer = Add<MeshRenderer>(mesh);
		Set(foundation, "meshFilter", Add<MeshFilter>(mesh));
		Set(foundation, "defaultMesh", new Mesh());
		foundation.armoredMesh = new Mesh();

		GameObject model = Prefab("CharacterModel");
		CharacterModelModifications modelScript = Add<CharacterModelModifications>(model);
		modelScript.skeletonBone = Child(model, "Skeleton").transform;
		modelScript.headBone = Child(model, "Head").transform;
		modelScript.leftHandItemHolder = Child(model, "LeftHandItemHolder").transform;
		modelScript.rightHandItemHolder = Child(model, "RightHandItemHolder").transform;
		modelScript.cameraHolder = Child(model, "CameraHolder").transform;
		// The player's camera, held here, at eye height near the top of the two metre body.
		modelScript.cameraHolder.localPosition = new Vector3(0f, 0.8f, 0f);
		modelScript.hatParent = Child(model, "HatParent").transform;
		Child(modelScript.hatParent.gameObject, "DevHat", false);
		Child(model, "Backpack_Advanced", false);
		modelScript.fullBodyMesh = Add<SkinnedMeshRenderer>(Child(model, "Body"));
		Set(modelScript, "armMesh", Add<SkinnedMeshRenderer>(Child(model, "Arms")));
		Set(modelScript, "fullBodyMeshHazmat", Child(model, "BodyHazmat", false));
		Set(modelScript, "armMeshHazmat", Child(model, "ArmsHazmat", false));
		modelScript.incapacitatedCollider = Add<BoxCollider>(model);
		// Its hair, and the outfits the character box offers and puts on the player in the world: each a plain
		// material for body, arms and hair.
		modelScript.hairMeshes = new SkinnedMeshRenderer[] { Add<SkinnedMeshRenderer>(Child(model, "Hair")) };
		modelScript.outfits = new Outfit[3];
		for (int i = 0; i < modelScript.outfits.Length; i++)
		{
			Material outfitMaterial = new Material(Shader.Find("Standard"));
			outfitMaterial.name = "Outfit" + i;
			modelScript.outfits[i] = new Outfit { bodyMaterial = outfitMaterial, fpArmMaterial = outfitMaterial, hairMaterial = outfitMaterial };
		}
		Asset<SO_Character>("SO_Character/Character").modelPrefab = modelScript;
		// A second character to choose in the character box, with the first's model.
		SO_Character second = Asset<SO_Character>("SO_Character/Character2");
		second.index = 1;
		second.modelPrefab = modelScript;

		colliderPrefab = Add<ColliderPrefabEnabler>(Prefab("ColliderPrefabEnabler"));
		Set(colliderPrefab, "collider", Add<SphereCollider>(colliderPrefab.gameObject));
		ManagerAssets();
		PaintAssets();
		WorldAssets();
	}

	// The paint: an item of each of the five paints the brush uses up, and the colours the paint menu
	// offers, no paint (0) and red, a coat of which takes two red paint.
	static void PaintAssets()
	{
		string[] names = { "Color_Red", "Color_Blue", "Color_Yellow", "Color_White", "Color_Black" };
		paints = new Item_Base[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			paints[i] = Asset<Item_Base>("IItems/" + names[i]);
			paints[i].UniqueIndex = 1100 + i;
			paints[i].UniqueName = names[i];
			paints[i].settings_Inventory.Stackable = true;
			paints[i].settings_Inventory.StackSize = 20;
		}
		SO_ColorValue none = Asset<SO_ColorValue>("Colors/None");
		SO_ColorValue red = Asset<SO_ColorValue>("Colors/Red");
		red.uniqueColorIndex = 1;
		red.paintColor = Color.red;
		red.buttonColor = Color.red;
		red.PaintCost.Add(new Cost(paints[0], 2));
		colours = new SO_ColorValue[] { none, red };
	}

	// The data the scene's managers load: an egg, fuel and water with their worth in the tanks that take
	// them from the hand, and one quest item of each kind.
	static void ManagerAssets()
	{
		string[] names = { "Egg", "Fuel", "Water" };
		Item_Base[] items = new Item_Base[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			items[i] = Asset<Item_Base>("IItems/" + names[i]);
			items[i].UniqueIndex = 1000 + i;
			items[i].UniqueName = names[i];
		}
		eggYield = Asset<SO_ItemYield>("ItemYield/Egg");
		eggYield.yieldAssets.Add(new Cost(items[0], 1));
		FuelValue_FiltrationType[] tanks = { FuelValue_FiltrationType.FV_MOTORTANK, FuelValue_FiltrationType.FV_FUELTANK, FuelValue_FiltrationType.FV_WATERTANK };
		for (int i = 0; i < tanks.Length; i++)
		{
			SO_FuelValue fuel = Asset<SO_FuelValue>("FuelValueAssets/" + tanks[i]);
			fuel.fuelFiltrationType = tanks[i];
			fuel.itemType = items[i < 2 ? 1 : 2];
		}
		foreach (QuestItemType type in new QuestItemType[] { QuestItemType.Tangaroa_Token, QuestItemType.Temperance_ElectricalCable })
		{
			Asset<SO_QuestItem>("SO_QuestItems/" + type).questItemType = type;
		}
	}

	// The debris the sea's spawners float by beside the plank, items the code gives by name (Player.cs), and
	// the rule of the small landmarks' chunk points: seen from 600 m, as the first one is placed 500 m ahead
	// at the start.
	static void WorldAssets()
	{
		string[] names = { "Plastic", "Thatch" };
		for (int i = 0; i < names.Length; i++)
		{
			Item_Base item = Asset<Item_Base>("IItems/" + names[i]);
			item.UniqueIndex = 1200 + i;
			item.UniqueName = names[i];
		}
		SO_ChunkSpawnRuleAsset rule = Asset<SO_ChunkSpawnRuleAsset>("ChunkSpawnerRules/" + ChunkPointType.Landmark_Small);
		Set(rule, "chunkPointType", ChunkPointType.Landmark_Small);
		Set(rule, "viewDistance", 600f);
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
		// Shown as the scene starts: Settings.Start loads the boxes then, and the controls box finds its
		// keybind rows only on shown objects. The menu's boxes and Esc close it through Settings.Close.
		GameObject options = Child(settings, "OptionsCanvas");
		Set(settingsScript, "optionsCanvas", options);
		settingsScript.graphicsBox = Add<GraphicsSettingsBox>(Child(options, "Graphics"));
		Controls(settingsScript.graphicsBox);
		settingsScript.graphicsBox.postEffects = ScriptableObject.CreateInstance<PostProcessingProfile>();
		settingsScript.controls = Add<ControlsSettingsBox>(Child(options, "Controls"));
		Controls(settingsScript.controls);
		OptionsBoxes(settingsScript, options);
		// Settings wakes first: a join given on the command line (Raft_Network's Awake) sends its build id.
		return new List<GameObject> { settings, network, saveAndLoad };
	}

	// The options window's panel and its places in the menu and the game, the general and audio boxes,
	// the graphics box's controls, the window's close button, the controls box's defaults button and
	// one keybind row for each key the game reads, with its default keys.
	static void OptionsBoxes(Settings settings, GameObject options)
	{
		foreach (string field in new string[] { "panel", "mainMenuPos", "inGamePos" })
		{
			Set(settings, field, Add<RectTransform>(Child(options, field)));
		}
		Controls(Add<GeneralSettingsBox>(Child(options, "General")));
		AudioSettingsBox audio = Add<AudioSettingsBox>(Child(options, "Audio"));
		foreach (string volume in new string[] { "master", "music", "ambience", "sfx", "ui", "notebook" })
		{
			GameObject go = Child(audio.gameObject, volume);
			Set(Add<UISlider>(go), "sliderComponent", Add<Slider>(go));
			Set(audio, volume + "VolumeSlider", go.GetComponent<UISlider>());
		}
		Controls(audio);
		Dropdown musicRate = audio.GetComponentInChildren<Dropdown>(true);
		musicRate.AddOptions(new List<string> { "0", "0.5", "4", "16", "32" });
		musicRate.onValueChanged.AddListener(index => audio.OnMusicRateDropdownChanged());
		Slider fov = settings.graphicsBox.FOVSlider;
		fov.minValue = 40f;
		fov.maxValue = 90f;
		fov.wholeNumbers = true;
		GraphicsBox(settings.graphicsBox);
		Button(options, "Close", settings.Close);
		Button(settings.controls.gameObject, "Defaults", settings.controls.SetKeybindsToDefaultValue);

		List<(string, KeyCode, KeyCode)> keys = new List<(string, KeyCode, KeyCode)>
		{
			("Interact", KeyCode.E, KeyCode.None), ("LMB", KeyCode.Mouse0, KeyCode.None), ("RMB", KeyCode.Mouse1, KeyCode.None),
			("MMB", KeyCode.Mouse2, KeyCode.None), ("Rotate", KeyCode.R, KeyCode.None), ("Cancel", KeyCode.Escape, KeyCode.None),
			("Remove", KeyCode.X, KeyCode.None), ("Jump", KeyCode.Space, KeyCode.None), ("Inventory", KeyCode.Tab, KeyCode.None),
			("Sprint", KeyCode.LeftShift, KeyCode.None), ("Crouch", KeyCode.C, KeyCode.None), ("Drop", KeyCode.Q, KeyCode.None),
			("Thirdperson", KeyCode.V, KeyCode.None), ("SortStorage", KeyCode.F, KeyCode.None), ("Chat", KeyCode.Return, KeyCode.None),
			("PreviousChatMessageIDUp", KeyCode.UpArrow, KeyCode.None), ("PreviousChatMessageIDDown", KeyCode.DownArrow, KeyCode.None),
			("PaintOneSide", KeyCode.LeftAlt, KeyCode.None), ("ColorPick", KeyCode.Mouse2, KeyCode.None), ("BlockPick", KeyCode.G, KeyCode.None),
			("Mirror", KeyCode.Z, KeyCode.None), ("NoteBookToggle", KeyCode.N, KeyCode.None), ("NoteBookStop", KeyCode.B, KeyCode.None),
			("Noclip", KeyCode.F10, KeyCode.None), ("LeftControl", KeyCode.LeftControl, KeyCode.None), ("AutoRun", KeyCode.Y, KeyCode.None),
			("Walk", KeyCode.W, KeyCode.S), ("Strafe", KeyCode.D, KeyCode.A)
		};
		for (int i = 0; i < 10; i++)
		{
			keys.Add(("Hotbar" + i, KeyCode.Alpha0 + (i + 1) % 10, KeyCode.None));
		}
		foreach ((string identifier, KeyCode main, KeyCode alt) in keys)
		{
			KeybindInterface row = Add<KeybindInterface>(Child(settings.controls.gameObject, identifier));
			Set(row, "identifier", identifier);
			Set(row, "mainKeyDefault", main);
			Set(row, "altKeyDefault", alt);
			Set(row, "mainKey", KeyButton(row.gameObject, "MainKey", row.StartAssignMainKey));
			Set(row, "altKey", KeyButton(row.gameObject, "AltKey", row.StartAssignAltKey));
		}
	}

	// The graphics box's choices, each applied by its handler as it is chosen (the FPS caps in the order
	// OnFPSCapChange reads them), its toggles, the shadow distance and the field of view.
	static void GraphicsBox(GraphicsSettingsBox graphics)
	{
		Choices(graphics, "fpsCapDropdown", graphics.OnFPSCapChange, "30", "60", "90", "120", "144", "Unlimited");
		Choices(graphics, "qualitySettingsDropdown", graphics.OnQualityChange, QualitySettings.names);
		Choices(graphics, "waterQualityDropdown", graphics.OnWaterQualityChange, "Low", "Medium", "High");
		Choices(graphics, "textureQualityDropdown", graphics.OnTextureQualityChange, "Eighth", "Quarter", "Half", "Full");
		Choices(graphics, "shadowTypeDropdown", graphics.OnShadowTypeChange, "Off", "Hard", "Soft");
		Choices(graphics, "shadowCascadeDropdown", graphics.OnShadowCascadeChange, "0", "2", "4");
		Choices(graphics, "shadowResolutionDropdown", graphics.OnShadowResolutionChange, "Low", "Medium", "High", "Very high");
		Choices(graphics, "reflectionsDropdown", graphics.OnReflectionsChange, "Simple", "8", "16", "32");
		Choices(graphics, "fullscreenModeDropdown", graphics.OnFullscreenModeChange, "Fullscreen", "Borderless", "Windowed");
		// The screen's resolutions are the box's own choices.
		Choices(graphics, "resolutionDropdown", graphics.OnResolutionChange);
		foreach ((string toggle, UnityEngine.Events.UnityAction handler) in new (string, UnityEngine.Events.UnityAction)[] { ("vsyncToggle", graphics.OnVsyncChange), ("aoToggle", graphics.OnAOChange), ("aaToggle", graphics.OnAAChange) })
		{
			graphics.transform.Find(toggle).GetComponent<Toggle>().onValueChanged.AddListener(on => handler());
		}
		Slider shadowDistance = graphics.transform.Find("shadowDistanceSlider").GetComponent<Slider>();
		shadowDistance.maxValue = 200f;
		shadowDistance.onValueChanged.AddListener(value => graphics.OnShadowDistanceChange());
		graphics.FOVSlider.onValueChanged.AddListener(value => graphics.OnFOVSliderChange());
	}

	static void Choices(Component box, string dropdown, UnityEngine.Events.UnityAction handler, params string[] choices)
	{
		Dropdown control = box.transform.Find(dropdown).GetComponent<Dropdown>();
		control.AddOptions(new List<string>(choices));
		control.onValueChanged.AddListener(index => handler());
	}

	// A key of a keybind row: clicked, it waits for the next key; its text shows the key.
	static KeyConnection KeyButton(GameObject row, string name, UnityEngine.Events.UnityAction assign)
	{
		Button button = Button(row, name, assign);
		Add<UnityEngine.EventSystems.EventTrigger>(button.gameObject);
		return new KeyConnection { button = button, text = Add<Text>(Child(button.gameObject, "Text")) };
	}

	// The sound and fuel managers, which also come with the first scene and stay; the sound manager's
	// emitters and one-shots each with the event (or the mixer's snapshot) it plays.
	static List<GameObject> LastingManagers()
	{
		GameObject sound = Root("SoundManager");
		SoundManager soundManager = Add<SoundManager>(sound);
		string[] emitters = { "Ocean", "Music", "BossMusic", "CutsceneMusic", "PlayerUnderWater" };
		string[] events = { "event:/ambience/ocean", "event:/music/main", "event:/music/boss", "event:/music/cutscene", "event:/char/underwater" };
		for (int i = 0; i < emitters.Length; i++)
		{
			StudioEventEmitter emitter = Add<StudioEventEmitter>(Child(sound, emitters[i]));
			emitter.Event = events[i];
			Set(soundManager, "eventEmitter_" + emitters[i], emitter);
		}
		string[] references = { "Underwater", "Pause", "BlockBreak", "UI_Click", "UI_Click_Fail", "UI_Hightlight", "UI_MoveItem", "UI_Drop", "UI_OpenMenu" };
		string[] paths = { "snapshot:/underwater", "snapshot:/pause", "event:/block/break", "event:/ui/click", "event:/ui/click_fail", "event:/ui/highlight", "event:/ui/move_item", "event:/ui/drop", "event:/ui/open_menu" };
		for (int i = 0; i < references.Length; i++)
		{
			Set(soundManager, "eventRef_" + references[i], paths[i]);
		}
		GameObject fuel = Root("LiquidFuelManager");
		Add<LiquidFuelManager>(fuel);
		return new List<GameObject> { sound, fuel };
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
		Set(newGameBox, "authSettingDropdown", AuthDropdown(newGame, newGameBox.OnAllowFriendsToggle));
		Set(newGameBox, "toggle_FriendlyFire", Add<Toggle>(Child(newGame, "FriendlyFire")));
		Set(newGameBox, "text_nameFeedback", Add<Text>(Child(newGame, "NameFeedback")));
		Set(newGameBox, "inputfield_Password", Add<InputField>(Child(newGame, "Password")));
		Set(newGameBox, "tabGroup", GameModeTabs(newGame));
		CreateGameButton = Button(newGame, "Create", newGameBox.Button_CreateNewGame);
		Set(newGameBox, "createGameButton", CreateGameButton);
		Button(newGame, "Close", newGameBox.Button_Close);

		GameObject join = Child(canvas, "JoinGameBox", false);
		JoinGameBox joinGameBox = Add<JoinGameBox>(join);
		Set(joinGameBox, "joinGameButton", Button(join, "Join", joinGameBox.Button_Join));
		Button(join, "Refresh", joinGameBox.Button_Refresh);
		Button(join, "Close", joinGameBox.Button_Close);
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
		Add<Button>(selection).onClick.AddPersistentListener(selectionScript.OnSelected);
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
		Button(password, "Join", joinPasswordBox.JoinButton);
		joinGameBox.connectingBox = connectingBox;
		Set(joinGameBox, "joinPasswordBox", joinPasswordBox);
		startMenu.joinGameBox = joinGameBox;

		// The character box: the name field, and a tab for each of the two characters open from the beginning,
		// which shows the character's model and, clicked, selects it.
		GameObject character = Child(canvas, "CharacterBox", false);
		CharacterBox characterBox = Add<CharacterBox>(character);
		InputField characterName = Add<InputField>(Child(character, "Name"));
		characterName.onValueChanged.AddListener(text => characterBox.OnInputNameChanged());
		characterName.onEndEdit.AddListener(text => characterBox.OnInputNameComplete());
		Set(characterBox, "nameInputfield", characterName);
		characterBox.tabGroupCharacter = Add<TabGroup_Characters>(Child(character, "Characters"));
		for (int i = 0; i < 2; i++)
		{
			int index = i;
			TabButton_Character tab = Add<TabButton_Character>(Child(characterBox.tabGroupCharacter.gameObject, "Character" + i));
			tab.tabIndex = i;
			tab.button = Add<Button>(tab.gameObject);
			tab.button.targetGraphic = Add<Image>(tab.gameObject);
			tab.button.onClick.AddListener(() => characterBox.SelectCharacter(index));
			tab.text = Add<Text>(Child(tab.gameObject, "Name"));
			Set(tab, "lockedImage", Add<Image>(Child(tab.gameObject, "Locked", false)));
			GameObject model = Child(tab.gameObject, "Model");
			Set(tab, "tab", model);
			tab.bodyMesh = Add<SkinnedMeshRenderer>(model);
			// The model's own plain material, which the tab puts back when it is open to choose.
			tab.bodyMesh.sharedMaterial = new Material(Shader.Find("Standard"));
		}
		Set(characterBox, "charactersUnlockedFromBeginning", new List<int> { 0, 1 });
		// A tab for each of the model's three outfits, which, clicked, dresses the chosen character's model in it;
		// the box saves it on closing.
		TabGroup colorSchemes = Add<TabGroup>(Child(character, "ColorSchemes"));
		for (int i = 0; i < 3; i++)
		{
			TabButton_ColorScheme tab = Add<TabButton_ColorScheme>(Child(colorSchemes.gameObject, "ColorScheme" + i));
			tab.tabIndex = i;
			tab.button = Add<Button>(tab.gameObject);
			tab.button.targetGraphic = Add<Image>(tab.gameObject);
			Set(tab, "tab", Child(tab.gameObject, "Selected", false));
			Set(tab, "characterBox", characterBox);
		}
		Set(characterBox, "tabGroupColorScheme", colorSchemes);
		Set(startMenu, "characterBox", characterBox);

		NewGameButton = Button(canvas, "NewGame", () => startMenu.ShowBox(newGameBox));
		Button(canvas, "JoinGame", () => startMenu.ShowBox(joinGameBox));
		LoadGameBox loadGameBox = LoadBox(canvas);
		Button(canvas, "LoadGame", () => startMenu.ShowBox(loadGameBox));
		Button(canvas, "Character", () => startMenu.ShowBox(characterBox));
		Button(canvas, "Options", startMenu.ToggleOptionsMenu);
		ExitMenuButton = Button(canvas, "Exit", startMenu.ExitApplication);
		return canvas;
	}

	// The new world's game mode: a tab for each mode the start gives values, Normal (the first) chosen as the
	// box opens; clicked, a tab shows its own panel and highlight and selects its mode.
	static TabGroup GameModeTabs(GameObject box)
	{
		TabGroup tabs = Add<TabGroup>(Child(box, "GameModeTabs"));
		Set(tabs, "setTabAtStart", true);
		for (int i = 0; i < GameModes.Length; i++)
		{
			TabButtonGameMode tab = Add<TabButtonGameMode>(Child(tabs.gameObject, GameModes[i].ToString()));
			tab.tabIndex = i;
			tab.button = Add<Button>(tab.gameObject);
			tab.button.targetGraphic = Add<Image>(tab.gameObject);
			tab.text = Add<Text>(Child(tab.gameObject, "Name"));
			Set(tab, "highlight", Add<Image>(Child(tab.gameObject, "Highlight", false)));
			Set(tab, "tab", Child(tab.gameObject, "Panel", false));
			Set(tab, "tabGameMode", GameModes[i]);
		}
		return tabs;
	}

	// The join setting of a hosted world: friends, none (alone) or all; a choice shows or hides the box's
	// password and friendly-fire fields.
	static Dropdown AuthDropdown(GameObject box, UnityEngine.Events.UnityAction onChanged)
	{
		Dropdown dropdown = Add<Dropdown>(Child(box, "AuthSetting"));
		dropdown.AddOptions(new List<string> { "Friends", "None", "All" });
		dropdown.onValueChanged.AddListener(index => onChanged());
		return dropdown;
	}

	// The saved worlds, one entry each (clicked, it is chosen), and their backups; its Load button hosts the
	// one chosen, Delete asks in the delete box (beside it, as the delete box closes it), Backups opens the
	// version box with a row for each backup kept, its Load, and Delete with its own yes/no box.
	static LoadGameBox LoadBox(GameObject canvas)
	{
		GameObject go = Child(canvas, "LoadGameBox", false);
		LoadGameBox box = Add<LoadGameBox>(go);
		GameObject versionBox = Child(go, "VersionControl", false);
		LoadGameVersionControlBox versions = Add<LoadGameVersionControlBox>(versionBox);
		Set(versions, "loadGameBox", box);
		for (int i = 0; i < 8; i++)
		{
			LoadGame_VersionSelection row = Add<LoadGame_VersionSelection>(Child(versionBox, "Version" + i));
			row.image_selection = Add<Image>(Child(row.gameObject, "Selected", false));
			row.image_error = Add<Image>(Child(row.gameObject, "Error", false));
			row.text_LastPlayed = Add<Text>(Child(row.gameObject, "LastPlayed"));
			Add<Button>(row.gameObject).onClick.AddListener(row.OnSelected);
		}
		Set(versions, "button_loadgame", Button(versionBox, "Load", box.Button_LoadGame));
		Set(versions, "button_deleteVersion", Button(versionBox, "Delete", versions.Button_DeleteVersion));
		Button(versionBox, "Close", versions.Button_Close);
		DeleteGameVersionBox deleteVersion = Add<DeleteGameVersionBox>(Child(versionBox, "DeleteVersion", false));
		Set(deleteVersion, "loadGameVersionBox", versions);
		Button(deleteVersion.gameObject, "Yes", deleteVersion.YesButton);
		Button(deleteVersion.gameObject, "No", deleteVersion.NoButton);
		Controls(deleteVersion);
		Set(versions, "deleteGameVersionBox", deleteVersion);
		Controls(versions);
		Set(box, "versionControlBox", versions);
		DeleteGameBox delete = Add<DeleteGameBox>(Child(canvas, "DeleteGameBox", false));
		Set(delete, "loadGameBox", box);
		Button(delete.gameObject, "Yes", delete.YesButton);
		Button(delete.gameObject, "No", delete.NoButton);
		Controls(delete);
		Set(box, "deleteGameBox", delete);
		ScrollRect games = Add<ScrollRect>(Child(go, "Games"));
		games.content = Add<RectTransform>(Child(games.gameObject, "Content"));
		Set(box, "scrollRect", games);
		GameObject selection = Prefab("LoadGame_Selection");
		LoadGame_Selection selectionScript = Add<LoadGame_Selection>(selection);
		Controls(selectionScript);
		selectionScript.image_selection = Add<Image>(Child(selection, "Selected", false));
		selectionScript.image_error = Add<Image>(Child(selection, "Error", false));
		Add<Button>(selection).onClick.AddPersistentListener(selectionScript.OnSelected);
		Set(box, "loadGameSelectionPrefab", selectionScript);
		Set(box, "loadButton", Button(go, "Load", box.Button_LoadGame));
		Set(box, "deleteButton", Button(go, "Delete", box.Button_DeleteGame));
		Set(box, "versionControlButton", Button(go, "Backups", box.Button_VersionControl));
		Set(box, "authSettingDropdown", AuthDropdown(go, box.OnAllowFriendsToggle));
		Button(go, "OpenSaveFolder", box.Button_OpenSaveFolderPath);
		Button(go, "Close", box.Button_Close);
		Controls(box);
		return box;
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

		// The research menu: a row per recipe with its ingredients and its Learn button (set on the prefab, so
		// that each copy learns its own recipe), a tile per ingredient, and the slot each placed table adds to
		// its grid.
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
		Button learn = Add<Button>(Child(row, "Learn"));
		learn.onClick.AddPersistentListener(rowScript.LearnButton);
		Set(rowScript, "learnButton", learn);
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
		BuildMenu buildMenu = Add<BuildMenu>(Child(canvas, "BuildMenu"));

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
		GameObject yesNoUnstuck = Child(pausePanel, "YesNoUnstuck");
		GameObject disconnected = Child(pausePanel, "HostDisconnected");
		Set(pauseMenu, "yesNoPanelUnstuck", yesNoUnstuck);
		Set(pauseMenu, "unstuckPanel", Button(buttons, "Unstuck", pauseMenu.Button_Unstuck).gameObject);
		Set(pauseMenu, "hostDisconnectedPanel", disconnected);
		Button(buttons, "Continue", pauseMenu.ContinuePlaying);
		Button(buttons, "Options", pauseMenu.OpenOptionMenu);
		Button(buttons, "ExitMainMenu", pauseMenu.ExitToMainMenuButton);
		Set(pauseMenu, "button_save", Button(buttons, "SaveWorld", pauseMenu.Button_SaveGame));
		Set(pauseMenu, "text_save", Add<Text>(Child(buttons, "SaveText")));
		Set(pauseMenu, "text_gamemode", Add<Text>(Child(buttons, "GameModeText")));
		Set(pauseMenu, "text_host", Add<Text>(Child(buttons, "HostText")));
		// Once the host is gone: save, leave (asked as the exit to the main menu) or play on.
		Set(pauseMenu, "button_save_diconnected", Button(disconnected, "SaveDisconnected", pauseMenu.Button_SaveGame));
		Set(pauseMenu, "text_save_diconnected", Add<Text>(Child(disconnected, "SaveDisconnectedText")));
		Button(disconnected, "ExitMainMenu", pauseMenu.ExitToMainMenuButton);
		Button(disconnected, "Ignore", pauseMenu.IgnoreDisconnect);
		ExitGameButton = Button(buttons, "ExitApplication", pauseMenu.ExitApplicationButton);
		YesExitButton = Button(yesNo, "Yes", pauseMenu.Button_YesExit);
		Button(yesNo, "No", pauseMenu.Button_NoExit);
		SaveAndExitButton = Button(savePanel, "SaveAndExit", pauseMenu.Button_Exit_WithSave);
		Button(savePanel, "ExitWithoutSave", pauseMenu.Button_Exit_WithoutSave);
		Button(savePanel, "Back", pauseMenu.CloseExitBox);
		Button(yesNoUnstuck, "Yes", pauseMenu.Button_YesUnstuck);
		Button(yesNoUnstuck, "No", pauseMenu.Button_NoUnstuck);
		Button(yesNoUnstuck, "Close", pauseMenu.Button_CloseUnstuck);
		// The hammer's build menu, open while RMB is held: an entry for the foundation to build, the plank
		// that repairs and the scrap that reinforces.
		GameObject buildPanel = Child(buildMenu.gameObject, "Panel");
		foreach (string entry in new string[] { "Block_Foundation", "Plank", "Scrap" })
		{
			Button(buildPanel, entry, () => buildMenu.SelectBlock(ItemManager.GetItemByName(entry)));
		}
		Set(canvasHelper, "menus", new List<GameMenu> { new GameMenu { menuType = MenuType.PauseMenu, menuObjects = new List<GameObject> { pausePanel } }, new GameMenu { menuType = MenuType.BuildMenu, menuObjects = new List<GameObject> { buildPanel } } });
		ChatPanel(canvas);
		PaintMenu(canvasHelper);

		GameObject gameManager = Root("GameManager");
		GameManager gameManagerScript = Add<GameManager>(gameManager);
		gameManagerScript.trackOnLaunchgameEvent = AnalyticsEvent.LAUNCHGAME;

		GameObject network = Root("NetworkManagers");
		Add<NetworkIDManager>(network);
		Add<NetworkUpdateManager>(network);
		Network_Host host = Add<Network_Host>(network);
		Add<Network_Host_Entities>(network);

		// The raft: it floats on its buoyancy points, turning its pivot, which carries the locked pivot that
		// the blocks and players on board are parented to. Its bounds, which move to the blocks' centre, are a
		// child of it; the buoyancy points lie on the sea apart from it (a joiner's raft takes its height from
		// the centre point), under the world's managers, which stay in place.
		GameObject world = Root("WorldManagers");
		GameObject raft = Root("Raft");
		Raft raftScript = Add<Raft>(raft);
		Set(raftScript, "body", Add<Rigidbody>(raft));
		RaftBounds raftBounds = Add<RaftBounds>(Child(raft, "Bounds"));
		Add<RaftCollisionManager>(raft);
		Add<RaftWeightManager>(raft);
		Add<RaftVelocityManager>(raft);
		Buoyancy buoyancy = Add<Buoyancy>(Child(world, "Buoyancy"));
		Set(buoyancy, "raftBounds", raftBounds);
		GameObject rotatePivot = Child(raft, "BuoyancyPivot");
		GameObject lockedPivot = Child(rotatePivot, "LockedPivot");
		Set(buoyancy, "rotatePivot", rotatePivot.transform);
		Set(buoyancy, "lockedPivot", lockedPivot.transform);
		Vector3[] points = { Vector3.left, Vector3.right, Vector3.forward, Vector3.back, Vector3.zero };
		string[] pointNames = { "pointL", "pointR", "pointT", "pointB", "pointC" };
		for (int i = 0; i < points.Length; i++)
		{
			GameObject point = Child(buoyancy.gameObject, pointNames[i]);
			point.transform.localPosition = points[i];
			Set(buoyancy, pointNames[i], point.transform);
		}
		Set(raftScript, "buoyancy", buoyancy);
		gameManagerScript.buoyancy = buoyancy;
		Set(raftScript, "eventEmitter_idle", Add<StudioEventEmitter>(Child(raft, "IdleSound")));
		host.raft = raftScript;
		host.raftCollisionManager = raft.GetComponent<RaftCollisionManager>();
		gameManagerScript.raftTransform = raft.transform;
		gameManagerScript.buoyancyPivot = rotatePivot.transform;
		gameManagerScript.lockedPivot = lockedPivot.transform;
		gameManagerScript.raftFollowParent = Child(raft, "FollowParent").transform;
		gameManagerScript.raftColliderParent = Child(lockedPivot, "Colliders").transform;

		Creatures(network, gameManagerScript.raftFollowParent.gameObject);

		host.worldManager = Add<WorldManager>(world);
		Add<ObjectSpawnerManager>(world);
		List<SceneLoader.LandmarkData> landmarks = Spawners(world, Add<ChunkManager>(world));
		Add<TreasurePointManager>(world);
		host.worldShiftManager = Add<WorldShiftManager>(world);
		Add<AzureSkyController>(Child(world, "Sky"));
		GameObject water = Child(world, "Water");
		gameManagerScript.water = Add<Water>(water);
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

		// The pooled particle systems the game's code plays by name.
		GameObject pools = Root("Pools");
		Add<ParticleManager>(pools);
		foreach (string particles in new string[] { "WaterSplash_Player", "WaterSplash_Hook", "WaterSplash_Paddle", "Blood_Spear", "Particle_DamageDeflect", "Particle_ProjectileHit", "PufferFish_Explode", "Vulture_Land", "Vulture_PullStone", "Vulture_StoneBreak", "Vulture_StoneBreakHead", "WaterPlant" })
		{
			ObjectPool pool = new ObjectPool { name = particles };
			GameObject prefab = Prefab(particles);
			Add<ParticleSystem>(prefab);
			Set(pool, "objectPrefab", prefab);
			Set(pool, "initialPoolSize", 4);
			Add<PoolManager>(pools).objectPools.Add(pool);
		}

		GameObject sceneLoader = Root("SceneLoader");
		Set(Add<SceneLoader>(sceneLoader), "landmarks", landmarks);
		GameObject managers = SceneManagers(canvasHelper, hud, gameManagerScript, respawn);
		// Awake order: what an Awake finds (FindObjectOfType, tags) wakes first.
		return new List<GameObject> { canvas, world, raft, inventoryParent, respawn, gameManager, network, pools, sceneLoader, managers };
	}

	// The spawners under the spawner manager: the plank and item spawners ahead of the drifting raft, each
	// with its floating pieces on the item layer that the hook catches, and the small landmarks' spawner on
	// the chunk points (none in the middle chunk, where the raft starts). The landmarks, which the scene
	// loader streams in, are plain: the landmark with its index and the network side its point tracks.
	static List<SceneLoader.LandmarkData> Spawners(GameObject world, ChunkManager chunks)
	{
		ObjectSpawnerManager manager = world.GetComponent<ObjectSpawnerManager>();
		manager.plankSpawner = Add<ObjectSpawner_RaftDirection>(Child(world, "PlankSpawner"));
		manager.plankSpawner.UniqueIndex = 1;
		manager.itemSpawner = Add<ObjectSpawner_RaftDirection>(Child(world, "ItemSpawner"));
		manager.itemSpawner.UniqueIndex = 2;
		string[] names = { "Plank", "Plastic", "Thatch" };
		for (int i = 0; i < names.Length; i++)
		{
			GameObject piece = Prefab(names[i]);
			piece.layer = LayerMask.NameToLayer("Item");
			Add<BoxCollider>(piece);
			Add<WaterFloatDravelin2>(piece);
			PickupItem pickup = Add<PickupItem>(piece);
			pickup.networkID = Add<PickupItem_Networked>(piece);
			Item_Base item = Resources.Load<Item_Base>("IItems/" + names[i]);
			pickup.itemInstance = new ItemInstance(item, 1, item.MaxUses, "");
			(i == 0 ? manager.plankSpawner : manager.itemSpawner).spawnableObjects.Add(new SpawnableFloatingObject { uniqueIndex = (uint)i, prefab = piece });
		}

		ObjectSpawner_Chunk spawner = Add<ObjectSpawner_Chunk>(Child(world, "LandmarkSpawner"));
		spawner.UniqueIndex = 3;
		Set(spawner, "chunkPointType", ChunkPointType.Landmark_Small);
		spawner.spawnableObjects.Add(new SpawnableFloatingObject { typeToSpawn = ObjectSpawnType.Addressable, assetBundleKey = "Landmark_Small", recieveOnSpawnMessage = true, minRotation = Vector3.zero, maxRotation = Vector3.zero });
		chunks.currentSpawners.Add(spawner);
		Set(chunks, "emptyAtStartXInterval", new Interval_Int { minValue = 1, maxValue = 1 });
		Set(chunks, "emptyAtStartYInterval", new Interval_Int { minValue = 1, maxValue = 1 });
		List<SceneLoader.LandmarkData> landmarks = new List<SceneLoader.LandmarkData>();
		for (uint i = 1; i <= 3; i++)
		{
			GameObject landmark = Prefab("Landmark_Small" + i);
			Add<Landmark>(landmark).uniqueLandmarkIndex = i;
			Add<PickupItem_Networked>(landmark);
			landmarks.Add(new SceneLoader.LandmarkData { assetBundleKey = "Landmark_Small", index = i, prefab = landmark });
		}
		return landmarks;
	}

	// The paint menu the brush opens with RMB: a colour picker for each side with a button per colour, the
	// two-colour and swap buttons, the paint counters and the recent paints; and the cost row at the cursor.
	static void PaintMenu(CanvasHelper canvasHelper)
	{
		List<GameMenu> menus = (List<GameMenu>)typeof(CanvasHelper).GetField("menus", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(canvasHelper);
		GameObject menu = Child(canvasHelper.gameObject, "ColorMenu");
		ColorMenu colorMenu = Add<ColorMenu>(menu);
		GameObject panel = Child(menu, "Panel");
		menus.Add(new GameMenu { menuType = MenuType.PaintMenu, menuObjects = new List<GameObject> { panel } });
		colorMenu.primaryColorPicker = ColourPicker(panel, "Primary");
		colorMenu.secondaryColorPicker = ColourPicker(panel, "Secondary");
		Set(colorMenu, "canvasGroupSecondary", Add<CanvasGroup>(colorMenu.secondaryColorPicker.gameObject));
		Set(colorMenu, "disabledAlpha", 0.5f);
		Set(colorMenu, "secondaryButtonImage", Add<Image>(Button(panel, "TwoColors", colorMenu.Button_Secondary).gameObject));
		Button(panel, "Swap", colorMenu.Button_SwapColors);
		string[] names = { "red", "blue", "yellow", "white", "black" };
		for (int i = 0; i < names.Length; i++)
		{
			GameObject counter = Child(panel, names[i] + "Counter");
			ColorCounter colorCounter = new ColorCounter { text = Add<Text>(Child(counter, "Count")), canvasgroup = Add<CanvasGroup>(counter), animator = Add<Animator>(counter) };
			colorCounter.normalTextColor = Color.white;
			colorCounter.disabledTextColor = Color.red;
			Set(colorMenu, names[i] + "Counter", colorCounter);
			Set(colorMenu, "item_" + names[i] + "Paint", paints[i]);
		}
		List<PrevColorButton> recent = new List<PrevColorButton>();
		for (int i = 0; i < 3; i++)
		{
			PrevColorButton prev = null;
			prev = Add<PrevColorButton>(Button(panel, "Recent" + i, () => colorMenu.Button_PrevColorPick(prev)).gameObject);
			prev.primaryImage = Add<Image>(Child(prev.gameObject, "Primary"));
			prev.secondaryImage = Add<Image>(Child(prev.gameObject, "Secondary"));
			recent.Add(prev);
		}
		Set(colorMenu, "prevColorButtons", recent);

		CostCollection cursorCost = Add<CostCollection>(Child(canvasHelper.gameObject, "CursorCost", false));
		UI_Cost cost = Add<UI_Cost>(Prefab("UI_Cost"));
		Add<RectTransform>(cost.gameObject);
		cost.image = Add<Image>(Child(cost.gameObject, "Image"));
		cost.amount = Add<Text>(Child(cost.gameObject, "Amount"));
		cursorCost.costPrefab = cost;
		colorMenu.cursorCostCollection = cursorCost;
	}

	static ColorPicker ColourPicker(GameObject panel, string name)
	{
		ColorPicker picker = Add<ColorPicker>(Child(panel, name));
		List<ColorButton> buttons = new List<ColorButton>();
		foreach (SO_ColorValue colour in colours)
		{
			ColorButton colorButton = null;
			Button button = Button(picker.gameObject, "Colour" + colour.uniqueColorIndex, () => colorButton.OnPointerClick());
			colorButton = Add<ColorButton>(button.gameObject);
			colorButton.colorValues = colour;
			button.targetGraphic = Add<Image>(button.gameObject);
			Set(colorButton, "button", button);
			Set(colorButton, "invertImage", Add<Image>(Child(button.gameObject, "Invert", false)));
			buttons.Add(colorButton);
		}
		Set(picker, "colorButtons", buttons);
		return picker;
	}

	// The game scene's managers that the game's code finds, and their parts of the canvas: notifications,
	// screen effects, buff icons, the sign writer, the trader, the death menu and the fades.
	static GameObject SceneManagers(CanvasHelper canvasHelper, GameObject hud, GameManager gameManager, GameObject respawn)
	{
		GameObject canvas = canvasHelper.gameObject;
		List<GameMenu> menus = (List<GameMenu>)typeof(CanvasHelper).GetField("menus", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(canvasHelper);
		GameObject managers = Root("SceneManagers");
		Add<PickupObjectManager>(managers);
		GameObject dropbox = Prefab("DropBox");
		PickupItem dropped = Add<PickupItem>(dropbox);
		dropped.networkID = Add<PickupItem_Networked>(dropbox);
		Add<Rigidbody>(dropbox);
		Add<BoxCollider>(dropbox);
		// The crosshair's ray finds it to pick it up again.
		dropbox.layer = LayerMask.NameToLayer("RaycastInteractable");
		Add<RaycastInteractable>(dropbox);
		Set(managers.GetComponent<PickupObjectManager>(), "dropboxPrefab", dropbox);
		Add<NeighbourHood_Manager>(managers).tankTrackUpdateRate = 15f;
		NoteBook noteBook = Add<NoteBook>(managers);
		noteBook.dialogue = Add<Dialogue>(managers);
		Set(noteBook.dialogue, "networkBehaviourID", noteBook);
		Add<QuestItemManager>(managers);
		Add<WorldEventManager>(managers);
		// The bed the dead respawn at when no other bed is free.
		Bed respawnBed = Add<Bed>(respawn);
		Set(respawnBed, "sleepPoint", respawn.transform);
		Set(respawnBed, "respawnPoint", respawn.transform);
		BedManager bedManager = Add<BedManager>(managers);
		bedManager.canSleepAfterTime = 22f;
		bedManager.wakeUpTime = 6f;
		GameObject egg = Prefab("ChickenEgg");
		PickupItem eggPickup = Add<PickupItem>(egg);
		eggPickup.networkID = Add<PickupItem_Networked>(egg);
		eggPickup.yieldHandler = Add<YieldHandler>(egg);
		eggPickup.yieldHandler.yieldAsset = eggYield;
		Add<BoxCollider>(egg);
		Set(Add<ObjectManager>(managers).Object_Chicken, "chickenEgg", eggPickup.networkID);

		GameObject notifications = Child(canvas, "Notifications");
		List<Notification> notices = new List<Notification>();
		string[] identifiers = { "NoteBookNote", "Research", "ResearchBlueprint", "Character", "QuestItem" };
		System.Type[] types = { typeof(Notification_NoteBook), typeof(Notification_Research), typeof(Notification_ResearchBlueprint), typeof(Notification_CharacterUnlock), typeof(Notification_QuestItem) };
		string[] images = { null, "image_item", "image_itemImage", "image_characterImage", "image_itemImage" };
		for (int i = 0; i < identifiers.Length; i++)
		{
			GameObject go = Child(notifications, identifiers[i]);
			Notification notice = (Notification)go.AddComponent(types[i]);
			notice.identifier = identifiers[i];
			Set(notice, "animator", Add<Animator>(go));
			Controls(notice);
			if (images[i] != null)
			{
				Set(notice, images[i], Add<Image>(Child(go, "Image")));
			}
			notices.Add(notice);
		}
		Set(Add<NotificationManager>(notifications), "notifications", notices);

		ScreenEffectManager screenEffects = Add<ScreenEffectManager>(Child(canvas, "ScreenEffects"));
		screenEffects.screenEffect_Poison = ScriptableObject.CreateInstance<SO_ScreenEffect>();
		screenEffects.screenEffect_Radiation = ScriptableObject.CreateInstance<SO_ScreenEffect>();
		screenEffects.screenImage_Blood.image = Add<Image>(Child(screenEffects.gameObject, "Blood"));
		screenEffects.screenImage_Poison.image = Add<Image>(Child(screenEffects.gameObject, "Poison"));
		screenEffects.screenImage_Radiation.image = Add<Image>(Child(screenEffects.gameObject, "Radiation"));

		GameObject buffs = Child(hud, "Buffs");
		BuffDisplayer buffDisplayer = Add<BuffDisplayer>(buffs);
		Set(buffDisplayer, "timerParent", buffs.transform);
		BuffDisplayObject timer = Add<BuffDisplayObject>(Prefab("BuffDisplayObject"));
		foreach (string image in new string[] { "maskRadialImage", "radialImage", "centerImage" })
		{
			Set(timer, image, Add<Image>(Child(timer.gameObject, image)));
		}
		Set(buffDisplayer, "timerPrefab", timer);

		GameObject writer = Child(canvas, "TextWriter");
		GameObject writerPanel = Child(writer, "Panel");
		TextWriterManager writerManager = Add<TextWriterManager>(writer);
		Set(writerManager, "inputField", Add<InputField>(Child(writerPanel, "InputField")));
		Button(writerPanel, "Finished", writerManager.Button_Finished);
		menus.Add(new GameMenu { menuType = MenuType.TextWriter, menuObjects = new List<GameObject> { writerPanel } });

		GameObject trader = Child(canvas, "TradingPost");
		GameObject traderPanel = Child(trader, "Panel");
		TradingPostUI tradingPostUI = Add<TradingPostUI>(trader);
		Set(tradingPostUI, "reputationText", Add<Text>(Child(traderPanel, "Reputation")));
		TierUnlock[] tiers = new TierUnlock[3];
		for (int i = 0; i < tiers.Length; i++)
		{
			GameObject tier = Child(traderPanel, "Tier" + (i + 1));
			tiers[i] = new TierUnlock { text = Add<Text>(tier), lockImage = Add<Image>(Child(tier, "Lock")), limit = i * 100 };
		}
		Set(tradingPostUI, "tierUnlocks", tiers);
		menus.Add(new GameMenu { menuType = MenuType.TradingPost, menuObjects = new List<GameObject> { traderPanel } });

		GameObject death = Child(canvas, "DeathMenu");
		DeathMenu deathMenu = Add<DeathMenu>(death);
		GameObject deathPanel = Child(death, "Panel");
		Set(deathMenu, "fadePanel", Fade(deathPanel));
		GameObject yesNo = Child(deathPanel, "YesNo", false);
		GameObject yesNoUnstuck = Child(deathPanel, "YesNoUnstuck", false);
		Set(deathMenu, "respawnButton", Button(deathPanel, "Respawn", bedManager.Button_Respawn).gameObject);
		Button(deathPanel, "ExitMainMenu", deathMenu.Button_ExitMainMenu);
		Button(yesNo, "Yes", deathMenu.Button_YesExit);
		Button(yesNo, "No", deathMenu.Button_NoExit);
		Set(deathMenu, "unstuckPanel", Button(deathPanel, "Unstuck", deathMenu.Button_Unstuck).gameObject);
		Button(yesNoUnstuck, "Yes", deathMenu.Button_YesUnstuck);
		Button(yesNoUnstuck, "No", deathMenu.Button_NoUnstuck);
		Set(deathMenu, "yesnopanel", yesNo);
		Set(deathMenu, "yesnopanelUnstuck", yesNoUnstuck);
		Set(deathMenu, "loseItemsText", Add<Text>(Child(deathPanel, "LoseItems")).gameObject);
		// Opened, it fades in and shows the respawn button only where the game mode lets the player surrender.
		GameMenu deathGameMenu = new GameMenu { menuType = MenuType.DeathMenu, menuObjects = new List<GameObject> { deathPanel } };
		deathGameMenu.onOpen.AddListener(deathMenu.MenuOpen);
		menus.Add(deathGameMenu);

		canvasHelper.binocularImage = Add<Image>(Child(canvas, "BinocularImage", false)).gameObject;
		canvasHelper.genericBlackFade = Fade(Child(canvas, "BlackFade"));
		canvasHelper.genericBlackFade.SetAlpha(0f);
		gameManager.sleepFadePanel = Fade(Child(canvas, "SleepFade"));
		gameManager.sleepFadePanel.SetAlpha(0f);
		return managers;
	}

	static FadePanel Fade(GameObject go)
	{
		FadePanel fade = Add<FadePanel>(go);
		fade.canvasGroup = Add<CanvasGroup>(go);
		Add<Image>(go);
		return fade;
	}

	// The chat: its text field, the messages' list with their pooled panels, and the manager that
	// sends and receives the lines.
	static void ChatPanel(GameObject canvas)
	{
		GameObject chat = Child(canvas, "Chat");
		Add<CanvasGroup>(chat);
		ChatTextFieldController field = Add<ChatTextFieldController>(chat);
		Add<ChatManager>(chat);
		Add<ChatVisibilityController>(chat);
		field.chatInputField = Add<InputField>(Child(chat, "InputField"));
		// Leaving the field ends the typing.
		UnityEngine.EventSystems.EventTrigger.Entry deselect = new UnityEngine.EventSystems.EventTrigger.Entry { eventID = UnityEngine.EventSystems.EventTriggerType.Deselect };
		deselect.callback.AddListener(data => field.OnChatInputfieldDeselect());
		Add<UnityEngine.EventSystems.EventTrigger>(field.chatInputField.gameObject).triggers.Add(deselect);
		field.scrollBarChatContentBar = Add<Scrollbar>(Child(chat, "Scrollbar"));
		field.chatMessagePoolParent = chat.transform;
		Set(field, "chatMessageParent", Add<RectTransform>(Child(chat, "Messages")));
		GameObject message = Prefab("ChatMessage");
		Add<RectTransform>(message);
		ChatMessagePanel panel = Add<ChatMessagePanel>(message);
		panel.chatText = Add<TMPro.TextMeshProUGUI>(Child(message, "Text"));
		panel.usernameText = Add<Text>(Child(message, "Name"));
		panel.uiImage = Add<Image>(Child(message, "Avatar"));
		foreach (Component part in new Component[] { panel.chatText, panel.usernameText, panel.uiImage })
		{
			Add<RectTransform>(part.gameObject);
		}
		ObjectPool pool = new ObjectPool { name = "ChatMessage" };
		Set(pool, "objectPrefab", message);
		Set(pool, "initialPoolSize", 10);
		Set(field, "chatMessagePool", pool);
	}

	// The creatures the entity host spawns: the shark from its prefab list, and the seagulls of the seagull
	// parent, which follows the raft and hangs the points the gulls hover at below it.
	static void Creatures(GameObject network, GameObject raftFollowParent)
	{
		Network_Host_Entities entities = Add<Network_Host_Entities>(network);
		Set(entities, "AINetworkBehaviourPrefabs", new AI_NetworkBehaviour[] { SharkPrefab() });

		GameObject gull = Prefab("Seagull");
		Seagull seagull = Add<Seagull>(gull);
		seagull.entityComponent = Add<Network_Entity>(gull);
		seagull.entityComponent.entityType = EntityType.Enemy;
		seagull.entityComponent.stat_health = Add<Stat_Health>(gull);
		seagull.anim = Add<Animator>(gull);
		Rigidbody gullBody = Add<Rigidbody>(gull);
		gullBody.isKinematic = true;
		Set(seagull, "rigidBody", gullBody);
		Set(seagull, "deadColliders", new Collider[] { Add<SphereCollider>(gull) });
		seagull.pickupItem = Add<PickupItem>(gull);
		seagull.pickupItem.networkID = Add<PickupItem_Networked>(gull);
		seagull.pickupItemChanneling = Carcass(gull, seagull.pickupItem, seagull);
		seagull.waterFloat = Add<WaterFloatDravelin_Rigidbody>(gull);
		seagull.waterFloat.enabled = false;
		Set(seagull.waterFloat, "body", gullBody);
		Set(seagull, "searchPlayerTimer", new TimerEventer(1f));
		Set(seagull, "flyAwayTimeInterval", new Interval_Float(30f, 60f));
		Set(seagull, "screamInterval", new Interval_Float(10f, 30f));
		Set(seagull, "netPosLerpSpeed", 5f);
		Set(seagull, "netRotLerpSpeed", 5f);
		Set(seagull, "itemSearchMask", LayerMasks.MASK_Obstruction);
		Set(seagull, "playerSearchMask", LayerMasks.MASK_Players);
		Set(seagull, "hookSearchMask", LayerMasks.MASK_Default);
		foreach (string emitter in new string[] { "Damaged", "Wingflap", "Peck", "Scream" })
		{
			Set(seagull, "eventEmitter_" + emitter, Add<StudioEventEmitter>(Child(gull, emitter)));
		}
		Set(entities, "seagullPrefab", seagull);

		SeagullParent seagullParent = Add<SeagullParent>(Child(raftFollowParent, "SeagullParent"));
		Set(seagullParent, "networkEntities", entities);
		Set(seagullParent, "hoverHeightCenter", 10f);
		Set(seagullParent, "hoverHeightAboveTop", new Interval_Float(0f, 5f));
		Set(seagullParent, "hoverCircleRadius", new Interval_Float(10f, 20f));
		Set(seagullParent, "spawnSeagullInterval", new Interval_Float(5f, 10f));
		SeagullPoint point = Add<SeagullPoint>(Prefab("SeagullPoint"));
		Set(point, "rotationSpeedInterval", new Interval_Float(10f, 20f));
		Set(seagullParent, "seagullPointPrefab", point);
	}

	// The shark: its state machine, movement, animator, health and network behaviour on the body, its states,
	// sounds, particles, bite box and the carcass that is harvested once it is dead below it.
	static AI_NetworkBehaviour SharkPrefab()
	{
		GameObject root = Prefab("Shark");
		Add<Rigidbody>(root).useGravity = false;
		AI_Movement movement = Add<AI_Movement>(root);
		Set(movement, "movementType", MovementType.GoldenRule);
		Set(movement, "_movementSpeed", 3f);
		movement.defaultMovementSpeed = 3f;
		movement.obstructionLayer = LayerMasks.MASK_Obstruction;
		Set(movement, "settings", new BoidSettings { rotationSpeed = 90f, obstacleMask = LayerMasks.MASK_Obstruction });
		Add<WaterPointGetter>(root);
		AI_StateMachine_Shark shark = Add<AI_StateMachine_Shark>(root);
		shark.obstructionMask = LayerMasks.MASK_Obstruction;
		shark.animController = Add<AnimatorController>(root);
		shark.animController.animator = Add<Animator>(root);
		GameObject model = Child(root, "Model");
		Renderer renderer = Add<MeshRenderer>(model);
		Set(shark, "sharkRenderer", renderer);
		shark.trackedRotational = model;
		MeasureRotationDelta rotationDelta = Add<MeasureRotationDelta>(root);
		SharkAnimationFromRotationDelta turning = Add<SharkAnimationFromRotationDelta>(root);
		Set(turning, "rotationDeltaScript", rotationDelta);
		Set(turning, "animatorController", shark.animController);
		Set(turning, "lerpAnimatorSpeed", 2f);

		Network_Entity entity = Add<Network_Entity>(root);
		entity.entityType = EntityType.Enemy;
		entity.stat_health = Add<Stat_Health>(root);
		entity.renderer = renderer;
		AI_NetworkBehavior_Shark behaviour = Add<AI_NetworkBehavior_Shark>(root);
		behaviour.behaviourType = AI_NetworkBehaviourType.Shark;
		behaviour.networkEntity = entity;
		behaviour.stateMachineShark = shark;
		shark.networkBehaviour = behaviour;
		PickupItem carcass = Add<PickupItem>(root);
		carcass.yieldHandler = Add<YieldHandler>(root);
		Carcass(root, carcass, behaviour);

		GameObject sounds = Child(root, "Sounds");
		shark.newBiteSound.eventEmitter = Add<StudioEventEmitter>(Child(sounds, "Bite"));
		shark.soundemitter_bitePlayer = Add<StudioEventEmitter>(Child(sounds, "BitePlayer"));
		shark.soundemitter_takeDamage = Add<StudioEventEmitter>(Child(sounds, "TakeDamage"));
		shark.soundemitter_idle = Add<StudioEventEmitter>(Child(sounds, "Idle"));
		shark.soundemitter_splash = Add<StudioEventEmitter>(Child(sounds, "Splash"));
		foreach (string particles in new string[] { "woodParticles", "waterSplash" })
		{
			GameObject go = Child(root, particles);
			Add<ParticleController>(go).particleSystems = new ParticleSystem[] { Add<ParticleSystem>(go) };
			Set(shark, particles, go.GetComponent<ParticleController>());
		}

		GameObject states = Child(root, "States");
		AI_State_Circulate_Shark surface = SharkState<AI_State_Circulate_Shark>(states, "CirculateSurface", 1);
		AI_State_Circulate_Shark deep = SharkState<AI_State_Circulate_Shark>(states, "CirculateDeep", 2);
		AI_State_Dive dive = SharkState<AI_State_Dive>(states, "Dive", 3);
		AI_State_MoveAwayFromRaft_Shark moveAway = SharkState<AI_State_MoveAwayFromRaft_Shark>(states, "MoveAwayFromRaft", 4);
		AI_State_Waypoint_Chase_Shark chase = SharkState<AI_State_Waypoint_Chase_Shark>(states, "WaypointChase", 5);
		AI_State_Attack_Entity_Shark attack = SharkState<AI_State_Attack_Entity_Shark>(states, "AttackPlayer", 6);
		AI_State_Dead_Shark dead = SharkState<AI_State_Dead_Shark>(states, "Dead", 9);
		AI_State_Decay_Shark decay = SharkState<AI_State_Decay_Shark>(states, "Decay", 10);
		Set(shark, "startState", surface);
		shark.circulationSurfaceState = surface;
		shark.circulationDeepState = deep;
		shark.diveState = dive;
		shark.diveObstructedState = moveAway;
		shark.moveAwayFromRaftState = moveAway;
		shark.wayPointChaseState = chase;
		shark.biteRaftState = SharkState<AI_State_Attack_Block_Shark>(states, "BiteRaft", 7);
		shark.biteBaitState = SharkState<AI_State_Attack_Block_Shark>(states, "BiteBait", 8);
		foreach (AI_State_Attack_Block_Shark bite in new AI_State_Attack_Block_Shark[] { shark.biteRaftState, shark.biteBaitState })
		{
			Set(bite, "offsetBlock", new Vector3(0f, -0.5f, 1.5f));
			Set(bite, "offsetTriangular", new Vector3(0f, -0.5f, 1.5f));
			Set(bite, "offsetBait", new Vector3(0f, -0.5f, 1.5f));
		}
		shark.deadState = dead;
		shark.decayState = decay;

		foreach (AI_State_Circulate_Shark circulate in new AI_State_Circulate_Shark[] { surface, deep })
		{
			Set(circulate, "nextState", attack);
			Set(circulate, "playerDistance", 20f);
			Set(circulate, "pointDistance", 3f);
			Set(circulate, "movementType", MovementType.GoldenRule);
			Set(circulate, "targetMovementSpeed", 3f);
		}
		// Sent down by a hit, the shark comes back up to circle at the surface from its first point.
		Set(deep, "reachedPointState", surface);
		Set(dive, "movementType", MovementType.GoldenRule);
		Set(dive, "obstructionMask", LayerMasks.MASK_Obstruction);
		Set(dive, "localDiveOffset", new Vector3(0f, -8f, 8f));
		Set(dive, "timerReachedState", deep);
		Set(dive, "diveTime", 5f);
		Set(dive, "reachDivePointState", deep);
		Set(dive, "reachPointDistance", 2f);
		moveAway.pointReachedState = deep;
		chase.obstructionMask = LayerMasks.MASK_Obstruction;
		chase.distanceRequiredToReach = 8f;
		chase.StateReachTarget = attack;
		chase.StateReachWaypoint = surface;
		chase.StateGiveUpChase = deep;
		attack.circulationState = surface;
		attack.reachPointEstimater = Add<EstimatedTimeToReachPoint>(root);
		GameObject biteBox = Child(root, "BiteBox");
		biteBox.transform.localPosition = new Vector3(0f, 0f, 1.5f);
		GizmoBox box = Add<GizmoBox>(biteBox);
		box.size = new Vector3(1.5f, 1.5f, 2f);
		Set(attack, "biteBox", box);
		Set(dead, "decayState", decay);
		decay.dissolvedRenderers = new Renderer[] { renderer };
		return behaviour;
	}

	static T SharkState<T>(GameObject parent, string name, uint index) where T : AI_State
	{
		T state = Add<T>(Child(parent, name));
		state.stateIndex = index;
		return state;
	}

	// A dead creature's body, harvested by holding Interact on its collider (off while it lives).
	static PickupChanneling Carcass(GameObject creature, PickupItem pickupItem, MonoBehaviour_ID_Network networkBehaviour)
	{
		GameObject body = Child(creature, "Carcass");
		PickupChanneling channeling = Add<PickupChanneling>(creature);
		channeling.pickupItem = pickupItem;
		Set(channeling, "networkBehaviourID", networkBehaviour);
		BoxCollider collider = Add<BoxCollider>(body);
		collider.enabled = false;
		Set(channeling, "pickupCollider", collider);
		return channeling;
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
		// Others find a player on the Player layer; the local one moves itself to LocalPlayer.
		player.layer = LayerMask.NameToLayer("Player");
		CharacterController characterController = Add<CharacterController>(player);
		Network_Player networkPlayer = Add<Network_Player>(player);
		PlayerStats stats = Add<PlayerStats>(player);
		Player playerScript = Add<Player>(player);
		playerScript.characterControllerCollider = characterController;
		playerScript.mouseLookXScript = Add<MouseLook>(player);
		playerScript.mouseLookXScript.axes = MouseLook.RotationAxes.MouseX;
		// The local player's controller floats it to the surface while it swims; others' copies keep the height sent.
		Add<WaterFloatOxygenBounds>(player).setToSurface = false;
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
		Add<EZCameraShake.CameraShaker>(camera);
		Set(stats, "cameraShakeSettings", ScriptableObject.CreateInstance<SO_CameraShaker>());
		Set(stats, "bloodSplatterSettings", ScriptableObject.CreateInstance<SO_ScreenEffect>());
		Set(stats, "bloodParticles", Add<ParticleSystem>(Child(player, "BloodParticles")));
		NoteBookUIOf(player);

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
		// A new rope's slack, from sagging (-1) to taut (0), the default -0.5 between.
		Set(ziplinePlayer, "ziplineSlackInterval", new Interval_Float(-1f, 0f));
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
		HandTools(networkPlayer);
		return networkPlayer;
	}

	// The player's journal: its book, its canvas with two pages and a row for each kind of quest item.
	static void NoteBookUIOf(GameObject player)
	{
		GameObject book = Child(player, "NoteBook");
		NoteBookUI noteBookUI = Add<NoteBookUI>(book);
		Set(noteBookUI, "noteBookRenderer", Add<MeshRenderer>(book));
		Set(noteBookUI, "noteBookAnimator", Add<Animator>(book));
		GameObject canvas = Child(book, "Canvas", false);
		Add<GraphicRaycaster>(canvas);
		Set(noteBookUI, "noteBookCanvas", Add<Canvas>(canvas));
		Set(noteBookUI, "leftPageFlipImage", Child(canvas, "FlipLeft"));
		Set(noteBookUI, "rightPageFlipImage", Child(canvas, "FlipRight"));
		Set(noteBookUI, "questItemColors", ScriptableObject.CreateInstance<SO_QuestItemColors>());
		for (int i = 0; i < 2; i++)
		{
			NoteBookPage page = Add<NoteBookPage>(Child(canvas, "Page" + i));
			page.pageIndex = (uint)i;
			Set(page, "pageTitle", Add<TMPro.TextMeshProUGUI>(Child(page.gameObject, "Title")));
			Set(page, "pageNumber", Add<TMPro.TextMeshProUGUI>(Child(page.gameObject, "Number")));
			NoteBook_QuestItem row = Add<NoteBook_QuestItem>(Child(canvas, "QuestItem" + i, false));
			Set(row, "itemImage", Add<Image>(Child(row.gameObject, "Image")));
			Set(row, "itemNameText", Add<TMPro.TextMeshProUGUI>(Child(row.gameObject, "Name")));
			Set(row, "itemCountText", Add<TMPro.TextMeshProUGUI>(Child(row.gameObject, "Count")));
		}
		// The notes the code unlocks by number, hidden on the first page until unlocked, each with its landmark,
		// whose achievement fires once all of its notes are: the landmarks' frequency notes
		// (NoteBook.HasUnlockedFrequencyNoteAtDestination) and the relay stations' 902, at Balboa.
		int[] indexes = { 2, 17, 43, 53, 60, 901, 902 };
		ChunkPointType[] landmarks = { ChunkPointType.Landmark_RadioTower, ChunkPointType.Landmark_Vasagatan, ChunkPointType.Landmark_CaravanIsland,
			ChunkPointType.Landmark_Tangaroa, ChunkPointType.Landmark_VarunaPoint, ChunkPointType.Landmark_Balboa, ChunkPointType.Landmark_Balboa };
		for (int i = 0; i < indexes.Length; i++)
		{
			NoteBookNote note = Add<NoteBookNote>(Child(canvas.transform.Find("Page0").gameObject, "Note" + indexes[i], false));
			note.noteIndex = indexes[i];
			note.landmarkType = landmarks[i];
			// A frequency note, once read, makes its landmark's frequency known to the receiver.
			note.isFrequencyThumbnail = indexes[i] != 902;
			note.thumbNailLandmarkType = landmarks[i];
		}
	}

	// The start's tools in the right hand, each the item's model with the game's tool script on it, which
	// PlayerItemManager shows and uses when the hotbar selects the item.
	static void HandTools(Network_Player player)
	{
		GameObject hammer = HandModel(player, "Hammer");
		Hammer hammerScript = Add<Hammer>(hammer);
		Set(hammerScript, "blockCreator", player.GetComponentInChildren<BlockCreator>(true));
		Set(hammerScript, "woodParticles", Particles(hammer));
		// It repairs a foundation with a plank and reinforces one with scrap, showing the armour's ghost.
		Set(hammerScript, "repairItem", Resources.Load<Item_Base>("IItems/Plank"));
		Set(hammerScript, "blockRepairAmount", 25);
		Set(hammerScript, "reinforceItem", Resources.Load<Item_Base>("IItems/Scrap"));
		GhostDisplayer ghost = Add<GhostDisplayer>(Prefab("ReinforceGhost"));
		ghost.meshFilter = Add<MeshFilter>(ghost.gameObject);
		ghost.meshRenderer = Add<MeshRenderer>(ghost.gameObject);
		Set(hammerScript, "reinForceGhostPrefab", ghost);
		Set(hammerScript, "eventRef_swing", "event:/tools/hammer_swing");
		Set(hammerScript, "eventRef_reinforce", "event:/tools/hammer_reinforce");
		GameObject axe = HandModel(player, "Axe");
		Axe axeScript = Add<Axe>(axe);
		axeScript.hitmask = LayerMask.GetMask("Block", "Default", "Obstruction");
		Set(axeScript, "woodParticles", Particles(axe));
		Set(axeScript, "eventRef_swing", "event:/tools/axe_swing");
		GameObject brush = HandModel(player, "PaintBrush");
		PaintBrush brushScript = Add<PaintBrush>(brush);
		brushScript.paintParticles = Add<ParticleSystem>(Child(brush, "PaintParticles"));
		brushScript.blob_primary = Add<MeshRenderer>(Child(brush, "BlobPrimary"));
		brushScript.blob_primary_half = Add<MeshRenderer>(Child(brush, "BlobPrimaryHalf"));
		brushScript.blob_secondary = Add<MeshRenderer>(Child(brush, "BlobSecondary"));
		brushScript.blob_secondary_half = Add<MeshRenderer>(Child(brush, "BlobSecondaryHalf"));
		Set(brushScript, "eventRef_paint", "event:/tools/paint");
		// The detector reveals buried treasure near the feet; the shovel digs it up in the sand at the cursor.
		Add<TreasureDetector>(HandModel(player, "MetalDetector"));
		GameObject shovel = HandModel(player, "Shovel");
		Shovel shovelScript = Add<Shovel>(shovel);
		shovelScript.shovelHead = Child(shovel, "Head");
		shovelScript.diggableLayer = LayerMasks.MASK_RaycastInteractable;
		shovelScript.diggableTag = "Pickup_Shovel";
		Set(shovelScript, "eventRef_DigDown", "event:/tools/shovel_dig");
		Set(shovelScript, "eventRef_DigThrow", "event:/tools/shovel_throw");

		// The hook on its line: its head flies, lies in the water and catches the floating items it touches.
		GameObject hook = HandModel(player, "Hook_Plastic");
		Hook hookScript = Add<Hook>(hook);
		Throwable throwable = Add<Throwable>(hook);
		GameObject head = Child(hook, "Head");
		throwable.throwableObject = head.transform;
		throwable.throwableObjectBody = Add<Rigidbody>(head);
		throwable.throwableObjectBody.isKinematic = true;
		throwable.throwablePhysicsCollider = Add<SphereCollider>(head);
		Add<ThrowableImpactCheck>(head).throwable = throwable;
		GameObject catcher = Child(head, "Collector");
		ItemCollector collector = Add<ItemCollector>(catcher);
		SphereCollider catchArea = Add<SphereCollider>(catcher);
		catchArea.isTrigger = true;
		Set(collector, "collectorCollider", catchArea);
		collector.collectMask = LayerMasks.MASK_Item;
		Set(hookScript, "throwable", throwable);
		Set(hookScript, "itemCollector", collector);
	}

	static GameObject HandModel(Network_Player player, string itemName)
	{
		GameObject model = Child(player.rightHandParent.gameObject, itemName);
		ItemModelConnection connection = new ItemModelConnection { item = Resources.Load<Item_Base>("IItems/" + itemName), model = model };
		player.GetComponentInChildren<PlayerItemManager>(true).useItemController.handModels.Add(connection);
		return model;
	}

	static ParticleController Particles(GameObject tool)
	{
		ParticleController particles = Add<ParticleController>(Child(tool, "WoodParticles"));
		particles.particleParent = particles.transform;
		particles.particleSystems = new ParticleSystem[] { Add<ParticleSystem>(particles.gameObject) };
		return particles;
	}

	static Stat_Bonus_Consumable BonusStat(GameObject parent, string name)
	{
		GameObject go = Child(parent, name);
		Stat_Bonus_Consumable stat = Add<Stat_Bonus_Consumable>(go);
		Stat_Consumable normal = Add<Stat_Consumable>(Child(go, "Normal"));
		Stat_Consumable bonus = Add<Stat_Consumable>(Child(go, "Bonus"));
		stat.Normal = normal;
		stat.Bonus = bonus;
		// The parent drains the parts, the bonus first.
		normal.autoHandle = false;
		bonus.autoHandle = false;
		Set(bonus, "startValue", 0f);
		// A meal without bonus yields in full when the stat is empty, half when it is full.
		foreach (string manipulator in new string[] { "rawManipulator", "cookedManipulator" })
		{
			YieldManipulator yield = new YieldManipulator();
			Set(yield, "curve", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0.5f)));
			Set(normal, manipulator, yield);
		}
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
