/*
 * Holds session-wide static state and drives world setup for the local player. This state covers
 * the new-game, quick-start and quitting flags, play time and frame rate. Awake initializes the
 * item, frequency and quest systems and subscribes to Raft_Network's world-received events. When
 * the world arrives, OnWorldRecieved finds the local player and, depending on host role and the
 * new-game and quick-start flags, builds a fresh raft and chunk data or restores saved world and
 * player data. OnWorldRecievedLate then sets up spawners for the game mode and sends launch
 * analytics, while Update advances the play timer and enforces the cursor and frame rate each
 * frame.
 */
using Steamworks;
using System;
using System.Collections.Generic;
using UltimateWater;
using UnityEngine;
using UnityEngine.AzureSky;
using UnityEngine.UI;

public class GameManager : SingletonGeneric<GameManager>, SceneEventInterface
{
    public AnalyticsEvent trackOnLaunchgameEvent;
    public Color shaderGreen = Color.black;
    public Color shaderRed = Color.black;
    public Texture2D cursorTexture;
    public Transform raftColliderParent;
    public Water water;
    [SerializeField] public FadePanel sleepFadePanel;
    public Buoyancy buoyancy;
    public Shader blockPaintShader;
    public Material ghostMaterialRed;
    public Material ghostMaterialGreen;
    public Transform lockedPivot;
    public Transform buoyancyPivot;
    public Transform raftFollowParent;
    public Transform raftTransform;

    public static bool IsLeavingGame = false;
    /// <summary>
    /// Set true by application quit and by the LeaveGame scene event, and set back to false by the
    /// JoinGame scene event.
    /// </summary>
    public static bool IsQuittingGame = false;
    public static bool IsQuittingApplication = false;
    public static string Password = null;
    public static bool HasPassword { get { return !string.IsNullOrEmpty(Password); } }
    public static float OceanBottom = -40;
    /// <summary>
    /// Update reapplies this to Application.targetFrameRate whenever the two differ, so changing
    /// this static takes effect on the next frame.
    /// </summary>
    public static int targetFrameRate = 60;
    public static GameMode GameMode = GameMode.Normal;
    public static bool FriendlyFire = false;
    public static bool IsInNewGame = false;
    public static bool QuickStartGame = false;
    /// <summary>
    /// Reset to zero in Awake and increased by Time.deltaTime in Update, so it counts scaled
    /// seconds since this manager woke.
    /// </summary>
    public static float TimePlayed = 0.0f;

    private void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps a single handler attached across
        // enable and disable cycles.
        Application.quitting += OnApplicationQuit;
    }

    private void OnDisable()
    {
        Application.quitting -= OnApplicationQuit;
    }

    private void Awake()
    {
        // Static fields outlive the scene, so the timer is cleared each time a manager wakes.
        TimePlayed = 0;
        Raft_Network.OnWorldReceived += OnWorldRecieved;
        Raft_Network.OnWorldReceivedLate += OnWorldRecievedLate;

        ItemManager.Initialize();
        RecieverFrequency.InitializeAllFrequencies();
        QuestProgressTracker.AwakeCall();

        // Needs an object tagged InventoryParent in the scene; the same tagged object is searched
        // again below for the research table, with inactive children included.
        Inventory.Parent = GameObject.FindWithTag("InventoryParent").transform;
        ComponentManager<AzureSkyController>.Value = FindObjectOfType<AzureSkyController>();
        ComponentManager<Inventory_ResearchTable>.Value = GameObject.FindWithTag("InventoryParent").GetComponentInChildren<Inventory_ResearchTable>(true); 
    }

    private void Start()
    {
        Helper.Start();
        QuestProgressTracker.StartCall();
        Invoke(nameof(LateStart), 0.2f);
    }

    void LateStart()
    {
        ComponentManager<Raft_Network>.Value.gameManagerStartCalled = true;
    }

    public void OnWorldRecieved()
    {
        CanvasHelper canvasHelper = ComponentManager<CanvasHelper>.Value;
        canvasHelper.OpenMenuCloseOther(MenuType.Inventory, false);
        canvasHelper.CloseMenu(MenuType.Inventory); 

        Raft_Network raft_Network = ComponentManager<Raft_Network>.Value;
        Network_Player localPlayer = ComponentManager<Network_Player>.Value;
        SaveAndLoad saveAndLoad = ComponentManager<SaveAndLoad>.Value;
        ChunkManager chunkManager = ComponentManager<ChunkManager>.Value;

        // When ComponentManager has no local player, the scene's Network_Player objects are
        // searched for one flagged IsLocalPlayer, and if that fails Raft_Network.GetLocalPlayer is
        // tried; each step only logs its outcome.
        if (localPlayer == null)
        {
            Helper.LogBuild("GameManager: LocalPlayer is null at DelayedStart");
            Helper.LogBuild("GameManager: Attempting to find players in scene (" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + ")");

            Network_Player[] players = FindObjectsOfType<Network_Player>();
            if (players != null)
            {
                Helper.LogBuild("GameManager: Found " + players.Length + " number of players in scene");
                for (int i = 0; i < players.Length; i++)
                {
                    if (players[i] != null && players[i].IsLocalPlayer)
                    {
                        localPlayer = players[i];
                        Helper.LogBuild("GameManager: Sucess! Found local player in scene");
                        break;
                    }
                }

                if (localPlayer == null)
                    Helper.LogBuild("GameManager: Failed! Did not find local player in scene");
            }
            else
                Helper.LogBuild("GameManager: Failed! No players were found in scene");

            if (localPlayer == null)
            {
                Helper.LogBuild("GameManager: Attempting to find local player via Networkmanager");
                if (raft_Network == null)
                    Helper.LogBuild("GameManager: Can't find search via Networkmanager because it is null");
                else 
                {
                    Helper.LogBuild("GameManager: Networkmanager has " + raft_Network.remoteUsers.Count + " player references");
                    localPlayer = raft_Network.GetLocalPlayer();
                    if (localPlayer == null)
                        Helper.LogBuild("GameManager: Failed! Did not find local player in Networkmanager");
                    else
                        Helper.LogBuild("GameManager: Success! Found local player in Networkmanager");
                }
            }
        }
        else
            Helper.LogBuild("GameManager: Managed to find local player on first try!");

        // The host decides the world: a new or quick-start game builds the starting raft layout
        // and chunk data, a new game also gets a fresh world Guid, starting items and an immediate
        // save, and a game that is neither loads SaveAndLoad.WorldToLoad. A quick start that is
        // not a new game only builds the layout.
        if (Raft_Network.IsHost)
        {
            if (IsInNewGame || QuickStartGame)
            {
                localPlayer.BlockCreator.CreateNewGameLayout();

                if (chunkManager != null)
                    chunkManager.GenerateChunkDataStartOfGame(); 
            }

            if (IsInNewGame)
            {
                SaveAndLoad.WorldGuid = Guid.NewGuid();
                localPlayer.Inventory.GiveStartingItems();
                saveAndLoad.SaveGame(false);
            }
            else if (!QuickStartGame)
            {
                // The world is restored first, then the local player's own save if the world has
                // one; otherwise the player is moved to a valid spawn point, given starting items
                // and the game is saved.
                saveAndLoad.RestoreRGDGame(SaveAndLoad.WorldToLoad);
                if (saveAndLoad.PlayerSaveExistsInWorld(localPlayer))
                {
                    saveAndLoad.RestoreUser();
                }
                else
                {
                    localPlayer.SetToValidSpawnPoint();
                    localPlayer.Inventory.GiveStartingItems();
                    saveAndLoad.SaveGame(false);
                }
            }
        }
        else
        {
            // Clients only restore or create their own player data here; this branch neither
            // builds nor loads the world layout.
            if (saveAndLoad.PlayerSaveExistsInWorld(localPlayer))
            {
                saveAndLoad.RestoreUser();
            }
            else
            {
                localPlayer.SetToValidSpawnPoint();
                localPlayer.Inventory.GiveStartingItems();
                saveAndLoad.SaveGame(false);
            }
        }
    }

    public void OnWorldRecievedLate()
    {
        // Spawner setup runs only for new or quick-start games: Creative clears the spawners on
        // host and clients alike, while prewarming floating items happens only on the host and
        // only when the game mode asks for it.
        if (IsInNewGame || QuickStartGame)
        {
            SO_GameModeValue gameModeValue = GameModeValueManager.GetCurrentGameModeValue();

            if (gameModeValue != null)
            {
                if (gameModeValue.gameMode == GameMode.Creative)
                {
                    ObjectSpawnerManager objectSpawnerManager = ComponentManager<ObjectSpawnerManager>.Value;

                    if (objectSpawnerManager != null)
                        objectSpawnerManager.ClearAllSpawners(false);
                    else
                        Debug.Log("Can't clear spawners in Creative mode, ObjectSpawnerManager is null");
                }
                else if (Raft_Network.IsHost && gameModeValue.raftSpecificVariables.prewarmFloatingItems)
                {
                    ObjectSpawnerManager objectSpawnerManager = ComponentManager<ObjectSpawnerManager>.Value;

                    if (objectSpawnerManager != null)
                        objectSpawnerManager.PrewarmStart();
                    else
                        Debug.Log("Can't start prewarm coroutine, ObjectSpawnerManager is null");
                }
            }
            else
                Debug.Log("GameManager.WorldRecievedLate()    -    GameModeValue = null");
        }

        // Landmark pickups are reset only when the host starts a game that is both a quick start
        // and a new game.
        if (Raft_Network.IsHost && QuickStartGame && IsInNewGame)
        {
            Landmark[] landmarks = FindObjectsOfType<Landmark>();
            if (landmarks.ContainsItems())
            {
                foreach (Landmark landmark in landmarks)
                {
                    landmark.ResetPickups();
                }
            }
        }

        // Analytics are sent on every world receipt, with the current game mode under the
        // Difficulty key, and skipped with a log when no game-mode value is found.
        SO_GameModeValue gameModeSo = GameModeValueManager.GetCurrentGameModeValue();
        if (gameModeSo != null)
        {
            AnalyticsHelper.CustomEventString(trackOnLaunchgameEvent, new Dictionary<string, object>
            {
                {"Difficulty",gameModeSo.gameMode }
            });
        }
        else
            Debug.Log("GameModeSo was null, unable to send analytics");
    }

    private void OnApplicationQuit()
    {
        IsQuittingGame = true;
        // IsQuittingApplication is set only here, unlike IsQuittingGame, which scene events also
        // change.
        IsQuittingApplication = true;
    }

    void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
    {
        if (sceneEvent == SceneEvent.LeaveGame)
        {
            IsQuittingGame = true;
            Helper.OnLeaveGame();
            QuestProgressTracker.Reset();

            // Clearing these static delegates and the tracked dialogue list keeps handlers and
            // dialogue state from the left session from carrying into the next one.
            Dialogue.OnVoiceDataUnTracked = null;
            Dialogue.OnVoiceDataTracked = null;
            Dialogue.ActiveTrackedDialogues.Clear();
        }
        else if (sceneEvent == SceneEvent.JoinGame)
            IsQuittingGame = false;
    }

    private void Update()
    {
        AchievementHandler.Update();
        Helper.Update();
        // The cursor texture is reapplied every frame, with its hotspot at the texture's top-left
        // corner.
        Cursor.SetCursor(cursorTexture, Vector2.zero, CursorMode.Auto); //changes cursor
        if (Application.targetFrameRate != targetFrameRate)
            Application.targetFrameRate = targetFrameRate;

        TimePlayed += Time.deltaTime;
    }
}
