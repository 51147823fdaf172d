/*
 * Handles the local player's per-frame input and the death and respawn cycle of a networked player
 * avatar. Awake caches sibling components, and Start fetches the shared canvas and sound managers;
 * for the local player, Start also registers the inventory object with the inventory menu. Update
 * acts only for the local player: it toggles menus, view mode, item dropping and noclip, and runs
 * debug hotkeys while cheats are on. Kill, StartRespawn and RespawnWithoutBed flip IsDead, the
 * colliders and the "Dead" animator flag, and RespawnWait can hold stats fixed until a key is
 * pressed. Respawn completion goes over the network: the host broadcasts it and runs
 * OnRespawnComplete itself, while a client only sends a message.
 */
using UnityEngine;
using UltimateWater;
using System.Collections;
using Steamworks;

/// <summary>
/// One instance sits on each player object, local or remote, so most methods check
/// playerNetwork.IsLocalPlayer before touching UI, cursor or input state.
/// </summary>
public class Player : MonoBehaviour, SceneEventInterface
{
    //PUBLIC
    [HideInInspector]
    public Collider incapacitatedCollider;
    [HideInInspector]
    public float respawnTimeStamp;
    /// <summary>
    /// Static, so it is shared by every Player; Kill sets it only for the local player, and
    /// respawns and the WORLD_END scene event clear it so it does not carry into the next world.
    /// </summary>
    public static bool LocalPlayerIsDead;
    public bool IsDead;
    /// <summary>
    /// Stays true for as long as the RespawnWait coroutine runs, from its first line until the
    /// player presses a key after the delay.
    /// </summary>
    public bool waitingForRespawn;
    /// <summary>
    /// Set in Kill by comparing the player's height with the water float's previous Y position.
    /// </summary>
    public bool diedUnderWater;
    /// <summary>
    /// Full size of the box used by StuckTest; StuckTest halves it because Physics.CheckBox takes
    /// half extents.
    /// </summary>
    public Vector3 stuckSizeCheck;
    public Projector causticsProjector;

    /// <summary>
    /// Static and shared by every player instance; each Awake resets it to UseDistanceDefault, so a
    /// newly spawned player object restores the default.
    /// </summary>
    public static float UseDistance
    {
        get
        {
            return _useDistance;
        }
        set
        {
            _useDistance = value;
        }
    }

    //PRIVATE
    private static float _useDistance;


    public static float UseDistanceDefault = 2.5f;
    /// <summary>
    /// Only UseDistanceDefault is assigned in this file; this value is exposed for other code to
    /// switch to.
    /// </summary>
    public static float UseDistanceThirdperson = 7.5f;

    [Header("Components")]
    public MouseLook mouseLookXScript;
    public MouseLook mouseLookYScript;
    public MouseLook mouseLookYCameraScript;
    public Collider characterControllerCollider;
    [SerializeField]
    private Network_Player playerNetwork;
    private PlayerStats playerStats;
    private CanvasHelper canvas;
    private SoundManager soundManager;




    /// <summary>
    /// Respawn stat values that RespawnWait rewrites every frame while they are non-null;
    /// StartRespawn fills them only when modifyStats is true, and null means that stat is left
    /// alone.
    /// </summary>
    private float? fixedHealth, fixedHunger, fixedThurst;

    /// <summary>
    /// Overwrites the serialized playerNetwork reference with the component on the same object, so
    /// the inspector value only matters if GetComponent finds nothing.
    /// </summary>
    private void Awake()
    {
        UseDistance = UseDistanceDefault;
        playerStats = GetComponent<PlayerStats>();
        playerNetwork = GetComponent<Network_Player>();
    }

    private void Start()
    {
        // Fetched here rather than in Awake, so the scene-wide managers have registered themselves
        // before they are read.
        canvas = ComponentManager<CanvasHelper>.Value;
        soundManager = ComponentManager<SoundManager>.Value;
        if (playerNetwork != null && playerNetwork.currentModel != null)
        {
            // The downed collider belongs to the current model and starts disabled; Kill enables
            // it, and the respawn methods disable it again.
            incapacitatedCollider = playerNetwork.currentModel.incapacitatedCollider;
            incapacitatedCollider.enabled = false;
        }
        if (playerNetwork.IsLocalPlayer)
        {
            InitializeInventory();
            if (causticsProjector != null)
            {
                causticsProjector.enabled = true;
            }
        }
    }

    /// <summary>
    /// WORLD_END clears the static death flag so a player who quit while dead does not start the
    /// next world marked as dead.
    /// </summary>
    void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
    {
        if (sceneEvent == SceneEvent.WORLD_END)
        {
            LocalPlayerIsDead = false;
        }
    }

    private void Update()
    {
        // Remote copies stop here, so none of the input below can drive another player's avatar.
        if (playerNetwork == null || !playerNetwork.IsLocalPlayer)
        {
            return;
        }
        // Checked every frame, so the unlock call repeats for as long as the player stays at or
        // below -100.
        if (playerNetwork.transform.position.y <= -100f)
        {
            AchievementHandler.UnlockAchievement(AchievementType.ach_diveDeep);
        }
        if (soundManager != null)
        {
            soundManager.SetOceanPlayerHeight(playerNetwork.transform.position.y);
        }

        if (MyInput.GetButtonDown("Inventory") && CanvasHelper.ActiveMenu == MenuType.None/*Needed so player doesn't accidentally open inventory while sleeping*/)
        {
            canvas.OpenMenuCloseOther(MenuType.Inventory, false);
        }
        else if (CanvasHelper.ActiveMenu == MenuType.Inventory)
        {
            // A second press of Inventory, or Cancel, closes the menu only when no storage is
            // open; with a storage open, the press leaves the inventory menu as it is.
            if (MyInput.GetButtonDown("Inventory") || MyInput.GetButtonDown("Cancel"))
            {
                if (playerNetwork.StorageManager.currentStorage == null)
                {
                    canvas.CloseMenu(MenuType.Inventory);
                }
            }
        }
        // Blocked while the flight camera is on, so third person and noclip are never active at
        // the same time.
        if (MyInput.GetButtonDown("Thirdperson") && CanvasHelper.ActiveMenu == MenuType.None && !playerNetwork.flightCamera.enabled)
        {
            playerNetwork.currentModel.thirdPersonSettings.ThirdPersonState = !playerNetwork.currentModel.thirdPersonSettings.ThirdPersonState;
        }
        if (MyInput.GetButtonDown("Drop") && !PlayerItemManager.IsBusy && CanvasHelper.ActiveMenu == MenuType.None)
        {
            playerNetwork.Inventory.DropCurrentItem();
        }
        if (MyInput.GetButtonDown("Noclip"))
        {
            // Noclip needs either the game mode's permission or cheat rights, and then also no
            // open menu, first-person view and an unfocused chat field.
            if (GameModeValueManager.GetCurrentGameModeValue().playerSpecificVariables.allowNoclip || Cheat.AllowCheatsForLocalPlayer())
            {
                if (CanvasHelper.ActiveMenu == MenuType.None && !playerNetwork.currentModel.thirdPersonSettings.ThirdPersonState && !ChatTextFieldController.IsChatWindowSelected)
                {
                    playerNetwork.flightCamera.Toggle(true);
                }
            }
        }
        if (Cheat.UseCheats)
        {
            // The modifier keys are read once per frame and shared by the F4 and arrow-key
            // branches below.
            bool shiftKey = Input.GetKey(KeyCode.LeftShift);
            bool ctrlKey = Input.GetKey(KeyCode.LeftControl);
            //cheat by pressing F1 (nuke)
            if (Input.GetKeyDown(KeyCode.F1))
            {
                // F1 works only in the editor; in a build the key is consumed by this branch and
                // does nothing.
                if (Application.isEditor)
                {
                    ChatManager.SendDebugChatMessage("Nuked~");

                    Cheat.HandleCheatCode("/nuke", "/", playerNetwork.steamID);
                }
            }
            //cheat by pressing F2 (Gimme Da godz)
            else if (Input.GetKeyDown(KeyCode.F2))
            {
                // The stats are filled only when god mode turns on; turning it off leaves them at
                // their current values.
                Cheat.UseGodMode = !Cheat.UseGodMode;
                if (Cheat.UseGodMode)
                {
                    playerStats.stat_hunger.Normal.SetToMaxValue();
                    playerStats.stat_thirst.Normal.SetToMaxValue();
                    playerStats.stat_health.SetToMaxValue();
                    playerStats.stat_oxygen.SetToMaxValue();
                }
                ChatManager.LocalDebugChatMessage("Toggling GodMode, = " + Cheat.UseGodMode);
            }
            //cheat by pressing F3 (SetMeFree)
            else if (Input.GetKeyDown(KeyCode.F3))
            {
                // Normalized values of 1 fill each stat; for hunger and thirst the stat targets
                // are filled too, so the values are not pulled back toward an older target.
                playerNetwork.Stats.stat_health.NormalValue = 1f;
                playerNetwork.Stats.stat_thirst.Normal.NormalValue = 1f;
                playerNetwork.Stats.stat_thirst.Normal.statTarget.NormalValue = 1f;
                playerNetwork.Stats.stat_hunger.Normal.NormalValue = 1f;
                playerNetwork.Stats.stat_hunger.Normal.statTarget.NormalValue = 1f;
                playerNetwork.Stats.stat_oxygen.NormalValue = 1f;
            }
            //cheat by pressing F4 (/give Kit)
            else if (Input.GetKeyDown(KeyCode.F4))
            {
                // A plain F4 adds building tools and materials directly; Ctrl+F4 runs the
                // paintbrush kit command instead.
                if (!ctrlKey)
                {
                    playerNetwork.Inventory.AddItem("Hammer");
                    playerNetwork.Inventory.AddItem("Axe");
                    playerNetwork.Inventory.AddItem("Scrap", 10000);
                    playerNetwork.Inventory.AddItem("Rope", 10000);
                    playerNetwork.Inventory.AddItem("Thatch", 10000);
                    playerNetwork.Inventory.AddItem("Plastic", 10000);
                    playerNetwork.Inventory.AddItem("Plank", 10000);
                    playerNetwork.Inventory.AddItem("MetalIngot", 10000);
                    playerNetwork.Inventory.AddItem("Nail", 10000);
                }
                else
                {
                    Cheat.HandleCheatCode("/kit paintbrush", "/", playerNetwork.steamID);
                }
            }
            //cheat by pressing F5 (no anchor)
            else if (Input.GetKeyDown(KeyCode.F5))
            {
                // The early return leaves Update for this frame, so a non-host F5 press also skips
                // the time-scale damping and the mouse-lock check below.
                if (!Raft_Network.IsHost)
                {
                    ChatManager.LocalDebugChatMessage("Denied: Only Host should tinker with anchoring via hotkey f5");
                    return;
                }
                if (Cheat.raft.IsAnchored)
                {
                    Cheat.HandleCheatCode("/set anchor false", "/", playerNetwork.steamID);
                }
                else
                {
                    Cheat.HandleCheatCode("/set anchor true", "/", playerNetwork.steamID);
                }
                // IsAnchored is read after the command has run, so the message reports the state
                // that the command left.
                ChatManager.SendDebugChatMessage("Setting Raft Anchoring to :" + Cheat.raft.IsAnchored);
            }
            //cheat by pressing F9 (no reflections)
            else if (Input.GetKeyDown(KeyCode.F9))
            {
                Cheat.ForceReflectionsOff = !Cheat.ForceReflectionsOff;
                ChatManager.LocalDebugChatMessage("Reflections = " + (Cheat.ForceReflectionsOff ? "Off" : "On"));
            }
            //cheat by pressing F11 (/build foundation 10)
            else if (Input.GetKeyDown(KeyCode.F11))
            {
                Cheat.HandleCheatCode("/build foundation 10", "/", playerNetwork.steamID);
            }

            // The speed, pause and sky-time hotkeys run only while a GameManager singleton exists.
            if (SingletonGeneric<GameManager>.Singleton != null)
            {
                //increase game speed
                if (Input.GetKeyDown(KeyCode.F8))
                {
                    // Steps of 5: a target of 1 becomes 6, then 11; Time.timeScale then moves
                    // toward the target through the damping step further down.
                    Cheat.SetTargetTimeScale(Cheat.TargetTimeScale + 5);
                }
                //decrease game speed
                else if (Input.GetKeyDown(KeyCode.F6))
                {
                    Cheat.SetTargetTimeScale(Cheat.TargetTimeScale - 5);
                }
                //pause/resume game
                else if (Input.GetKeyDown(KeyCode.F7))
                {
                    // Pausing sets Time.timeScale to 0 but leaves TargetTimeScale as it was;
                    // resuming resets both to 1, so play restarts at normal speed without ramping
                    // up from 0.
                    if (Time.timeScale > 0)
                    {
                        Time.timeScale = 0;
                    }
                    else
                    {
                        Cheat.SetTargetTimeScale(1f);
                        Time.timeScale = 1f;
                    }
                }
                //year - longitude forwards
                else if (Input.GetKey(KeyCode.RightArrow) && Raft_Network.IsHost)
                {
                    UnityEngine.AzureSky.AzureSkyController sky = ComponentManager<UnityEngine.AzureSky.AzureSkyController>.Value;
                    float longitude = sky.timeOfDay.longitude;
                    // GetKey fires every frame the arrow is held, so the longitude moves
                    // continuously, faster with Shift.
                    longitude += shiftKey ? 2 : 1;
                    // Wraps past the top: 179.5 + 1 = 180.5, which is over 180, so it becomes
                    // -180.
                    sky.timeOfDay.longitude = longitude > 180 ? -180 : longitude;
                }
                //year - longitude backwards
                else if (Input.GetKey(KeyCode.LeftArrow) && Raft_Network.IsHost)
                {
                    UnityEngine.AzureSky.AzureSkyController sky = ComponentManager<UnityEngine.AzureSky.AzureSkyController>.Value;
                    float longitude = sky.timeOfDay.longitude;
                    longitude -= shiftKey ? 2 : 1;
                    // Wraps past the bottom: -179.5 - 1 = -180.5 becomes 180.
                    sky.timeOfDay.longitude = longitude < -180 ? 180 : longitude;
                }
                //hour - forwards
                else if (Input.GetKey(KeyCode.UpArrow) && Raft_Network.IsHost)
                {
                    UnityEngine.AzureSky.AzureSkyController sky = ComponentManager<UnityEngine.AzureSky.AzureSkyController>.Value;
                    float hour = sky.timeOfDay.hour;
                    if (shiftKey)
                    {
                        hour += 0.2f;
                    }
                    else
                    {
                        hour += 0.05f;
                    }
                    // Wraps the day: 23.98 + 0.05 = 24.03, which becomes 0.03 before GotoTime.
                    if (hour >= 24)
                    {
                        hour -= 24;
                    }
                    sky.timeOfDay.GotoTime(hour);
                }
                //hour - backwards
                else if (Input.GetKey(KeyCode.DownArrow) && Raft_Network.IsHost)
                {
                    UnityEngine.AzureSky.AzureSkyController sky = ComponentManager<UnityEngine.AzureSky.AzureSkyController>.Value;
                    float hour = sky.timeOfDay.hour;
                    if (shiftKey)
                    {
                        hour -= 0.2f;
                    }
                    else
                    {
                        hour -= 0.05f;
                    }
                    // 0.03 - 0.05 = -0.02 becomes 23.98; an hour of exactly 0 also wraps, to 24.
                    if (hour <= 0)
                    {
                        hour += 24;
                    }
                    sky.timeOfDay.GotoTime(hour);
                }
            }
            // Skipped while paused, so the damping cannot pull a paused time scale back up toward
            // the target.
            if (Time.timeScale != 0)
            {
                Time.timeScale = Helper.Damp(Time.timeScale, Cheat.TargetTimeScale, 0.5f, Time.deltaTime);
            }
            //Lock/Unlock mouse
            if (CanvasHelper.ActiveMenu == MenuType.None && Input.GetKeyDown(KeyCode.Insert))
            {
                // The new state comes from the X script alone, and both scripts are set to it; the
                // cursor is then locked or freed to match.
                SetMouseLookScripts(!mouseLookXScript.enabled);
                if (mouseLookXScript.enabled)
                {
                    Helper.SetCursorVisibleAndLockState(false, CursorLockMode.Locked);
                }
                else
                {
                    Helper.SetCursorVisibleAndLockState(true, CursorLockMode.None);
                }
            }
        }
    }

    /// <summary>
    /// A bed tagged "RespawnPointBed" completes the respawn at once below; any other bed starts the
    /// 3-second RespawnWait, which sends the completion after a key press.
    /// </summary>
    public void StartRespawn(Bed bed, bool clearInventory, bool modifyStats = true)
    {
        bool bedFound = ((bed.transform.tag == "RespawnPointBed"));
        playerNetwork.BedComponent.CurrentBed = bed;
        IsDead = false;
        if (playerNetwork.IsLocalPlayer)
        {
            LocalPlayerIsDead = false;
            if (bedFound == false)
            {
                StartCoroutine(RespawnWait(3f));
            }
            respawnTimeStamp = Time.time;
            playerNetwork.PersonController.CameraSubmersionChanged(SubmersionState.None, true);
            playerNetwork.PersonController.SwitchControllerType(ControllerType.Ground);
            PlayerSpecificVariables playerSpecificVariables = GameModeValueManager.GetCurrentGameModeValue().playerSpecificVariables;
            // The inventory is emptied only when the game mode and the caller both ask for it;
            // leaveSomeItems chooses a partial clear over a full one.
            if (playerSpecificVariables.clearInventoryOnSurrender)
            {
                if (clearInventory)
                {
                    if (playerSpecificVariables.leaveSomeItems)
                    {
                        playerNetwork.Inventory.ClearInventoryLeaveSome();
                    }
                    else
                    {
                        playerNetwork.Inventory.Clear();
                    }
                }
            }
            canvas.CloseAllMenus();
            Helper.SetCursorVisibleAndLockState(false, CursorLockMode.Locked);
        }
        // Runs for local and remote copies alike, so every client sees the avatar stand up and
        // gets its normal collider back.
        playerNetwork.Animator.anim.SetBool("Dead", false);
        // The player is attached to the bed here, and OnRespawnComplete later detaches them,
        // either right away below or at the end of RespawnWait.
        bed.AttachPlayer(playerNetwork);
        incapacitatedCollider.enabled = false;
        characterControllerCollider.enabled = true;
        if (modifyStats)
        {
            // Stats are set as a share of their maximum: with a max of 100 and a percentage of
            // 0.5, health becomes 50. Bonus values and their targets are zeroed.
            playerStats.stat_health.Value = playerStats.stat_health.Max * bed.HealthRespawnPercentage;
            playerStats.stat_BonusHealth.Value = 0;
            playerStats.stat_BonusHealth.statTarget.Value = 0;
            playerStats.stat_hunger.Normal.Value = playerStats.stat_hunger.Normal.Max * bed.HungerRespawnPercentage;
            playerStats.stat_hunger.Bonus.Value = 0;
            playerStats.stat_hunger.Bonus.statTarget.Value = 0;
            playerStats.stat_thirst.Normal.Value = playerStats.stat_thirst.Normal.Max * bed.ThirstRespawnPercentage;
            playerStats.stat_thirst.Bonus.Value = 0;
            playerStats.stat_thirst.Bonus.statTarget.Value = 0;
            // Captured after the values are set, so RespawnWait keeps the player at exactly these
            // respawn stats until they wake.
            fixedHealth = playerStats.stat_health.Value;
            fixedHunger = playerStats.stat_hunger.Normal.Value;
            fixedThurst = playerStats.stat_thirst.Normal.Value;
        }

        playerNetwork.HazmatSuit.UnEquip(false);

        if (bedFound)
        {
            // The host tells the other peers and finishes locally; a client only sends the message
            // and does not call OnRespawnComplete here.
            if (Raft_Network.IsHost)
            {
                playerNetwork.Network.RPC(new Message_NetworkBehaviour(Messages.Respawn_Complete, playerNetwork), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                OnRespawnComplete();
            }
            else
            {
                playerNetwork.SendP2P(new Message_NetworkBehaviour(Messages.Respawn_Complete, playerNetwork), EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }
            if (playerNetwork.IsLocalPlayer)
            {
                // Only the local player is moved out of geometry, since only its transform is
                // driven from here.
                playerNetwork.PlayerScript.MakeUnStuck();
            }
        }
    }

    /// <summary>
    /// Respawns using the stat shares of BedManager.RespawnPointBed, without attaching to a bed or
    /// sending a network message. The re-enabling of the hotbar, the display texts and movement
    /// happens inline, not through OnRespawnComplete.
    /// </summary>
    public void RespawnWithoutBed(bool clearInventory)
    {
        IsDead = false;
        if (playerNetwork.IsLocalPlayer)
        {
            LocalPlayerIsDead = false;
            respawnTimeStamp = Time.time;
            playerNetwork.PersonController.CameraSubmersionChanged(SubmersionState.None, true);
            playerNetwork.PersonController.SwitchControllerType(ControllerType.Ground);
            PlayerSpecificVariables playerSpecificVariables = GameModeValueManager.GetCurrentGameModeValue().playerSpecificVariables;
            // Unlike StartRespawn, this path never chooses the partial clear: when both conditions
            // hold, the whole inventory is cleared.
            if (playerSpecificVariables.clearInventoryOnSurrender)
            {
                if (clearInventory)
                {
                    playerNetwork.Inventory.Clear();
                }
            }
            canvas.CloseAllMenus();
            Helper.SetCursorVisibleAndLockState(false, CursorLockMode.Locked);
        }
        playerNetwork.Animator.anim.SetBool("Dead", false);
        incapacitatedCollider.enabled = false;
        characterControllerCollider.enabled = true;
        playerStats.stat_health.Value = playerStats.stat_health.Max * BedManager.RespawnPointBed.HealthRespawnPercentage;
        playerStats.stat_BonusHealth.Value = 0;
        playerStats.stat_hunger.Normal.Value = playerStats.stat_hunger.Normal.Max * BedManager.RespawnPointBed.HungerRespawnPercentage;
        playerStats.stat_hunger.Bonus.Value = 0;
        playerStats.stat_thirst.Normal.Value = playerStats.stat_thirst.Normal.Max * BedManager.RespawnPointBed.ThirstRespawnPercentage;
        playerStats.stat_thirst.Bonus.Value = 0;
        playerNetwork.HazmatSuit.UnEquip(false);

        playerNetwork.Inventory.hotbar.ReselectCurrentSlot();
        canvas.displayTextManager.HideDisplayTexts();
        playerNetwork.PersonController.IsMovementFree = true;
        playerNetwork.PersonController.enabled = true;
        if (playerNetwork.IsLocalPlayer)
        {
            PlayerItemManager.IsBusy = false;
            playerNetwork.PlayerScript.SetMouseLookScripts(true);
            playerNetwork.PlayerScript.MakeUnStuck();
            playerNetwork.Inventory.hotbar.ReselectCurrentSlot();
            playerNetwork.PersonController.ResetExternalVelocity();
        }
        playerNetwork.PersonController.controller.enabled = true;
        // Resets the scale to one in case another system changed it while the player was down.
        playerNetwork.transform.localScale = Vector3.one;
    }

    //this is common
    public void OnRespawnComplete()
    {
        // With no current bed, nothing happens; a bed respawn clears the bed reference through
        // DettachPlayer.
        if (playerNetwork.BedComponent.CurrentBed != null)
        {
            playerNetwork.BedComponent.CurrentBed.DettachPlayer();
            if (playerNetwork.IsLocalPlayer)
            {
                playerNetwork.Inventory.hotbar.ReselectCurrentSlot();
                canvas.displayTextManager.HideDisplayTexts();
            }
        }
    }

    /// <summary>
    /// Replicating marks a call that mirrors a death already counted on another peer, so analytics
    /// and the death count are skipped for it.
    /// </summary>
    public void Kill(bool replicating = false)
    {
        // Guards against a second call, for example when a local kill and a replicated kill both
        // arrive, so the teardown runs only once per death.
        if (IsDead)
        {
            return;
        }
        IsDead = true;
        if (!replicating)
        {
            if (Raft_Network.IsHost)
            {
                AnalyticsHelper.CustomEvent(AnalyticsEvent.PLAYER_DEATH);
            }
        }
        if (playerNetwork.BedComponent.Sleeping)
        {
            playerNetwork.BedComponent.StopSleep();
        }
        // The local player detaches through the normal path only if attached; a remote copy always
        // uses the client-side detach.
        if (playerNetwork.ZiplinePlayer != null)
        {
            if (playerNetwork.IsLocalPlayer)
            {
                if (playerNetwork.ZiplinePlayer.IsAttachedToZipline)
                {
                    playerNetwork.ZiplinePlayer.DetachFromCurrentZipline(false);
                }
            }
            else
            {
                playerNetwork.ZiplinePlayer.DetachFromCurrentZiplineClient();
            }
        }
        if (playerNetwork.NoteBookUI != null && playerNetwork.NoteBookUI.isDisplayed)
        {
            playerNetwork.NoteBookUI.SetBookActive(false, false);
        }
        // The avatar counts as having died underwater when it is below the water float's previous
        // Y position.
        diedUnderWater = (playerNetwork.transform.position.y < playerNetwork.PersonController.waterFloat.PrevYPos);
        if (playerNetwork.IsLocalPlayer)
        {
            // A carried player is released: the host tells the others and stops locally, while a
            // client only sends the request.
            if (playerNetwork.RessurectComponent.IsCarrying)
            {
                Message_NetworkBehaviour message = new Message_NetworkBehaviour(Messages.RessurectComponent_StopCarry, playerNetwork);
                if (Raft_Network.IsHost)
                {
                    playerNetwork.Network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    playerNetwork.RessurectComponent.StopCarryingPlayer(true);
                }
                else
                {
                    playerNetwork.SendP2P(message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
            }
            if (!replicating)
            {
                AchievementHandler.AddPlayeDeath(1);
                if (playerNetwork.currentModel.thirdPersonSettings.ThirdPersonState)
                {
                    playerNetwork.currentModel.thirdPersonSettings.ForceThirdPersonState(false);
                }
            }
            SetMouseLookScripts(false);
            // Falls back to fetching the canvas when it is still unset, so a death before Start
            // can still open the death menu.
            if (canvas == null)
            {
                canvas = ComponentManager<CanvasHelper>.Value;
            }
            canvas.OpenMenuCloseOther(MenuType.DeathMenu, true);
            LocalPlayerIsDead = true;
            playerNetwork.PlayerItemManager.SelectUsable(null);
            // Saves on death outside the editor.
            if (Application.isEditor == false)
            {
                ComponentManager<SaveAndLoad>.Value.SaveGame(true);
            }
            playerNetwork.cameraBobAnimator.SetBool("InWater", false);
            playerNetwork.cameraBobAnimator.SetFloat("Speed", 0f);
        }
        // Turns the downed collider on for every copy; the respawn methods disable it again.
        incapacitatedCollider.enabled = true;
        playerNetwork.Stats.buffManager.ClearBuffs();
        playerNetwork.Stats.SendOnDeath();
        playerNetwork.Animator.anim.SetBool("Dead", true);
        playerNetwork.Animator.anim.SetBool("InAir", false);
    }

    /// <summary>
    /// Runs the same teardown as Kill, stopping sleep, zipline, notebook, carrying and buffs, and
    /// it also calls SendOnDeath. It does not mark the player dead, open the death menu or change
    /// the animator, and it also drops any carried object.
    /// </summary>
    public void ResetPlayerState()
    {
        if (playerNetwork.BedComponent.Sleeping)
        {
            playerNetwork.BedComponent.StopSleep();
        }
        if (playerNetwork.ZiplinePlayer != null)
        {
            if (playerNetwork.IsLocalPlayer)
            {
                if (playerNetwork.ZiplinePlayer.IsAttachedToZipline)
                {
                    playerNetwork.ZiplinePlayer.DetachFromCurrentZipline(false);
                }
            }
            else
            {
                playerNetwork.ZiplinePlayer.DetachFromCurrentZiplineClient();
            }
        }
        if (playerNetwork.NoteBookUI != null && playerNetwork.NoteBookUI.isDisplayed)
        {
            playerNetwork.NoteBookUI.SetBookActive(false, false);
        }
        if (playerNetwork.IsLocalPlayer)
        {
            if (playerNetwork.RessurectComponent.IsCarrying)
            {
                Message_NetworkBehaviour message = new Message_NetworkBehaviour(Messages.RessurectComponent_StopCarry, playerNetwork);
                if (Raft_Network.IsHost)
                {
                    playerNetwork.Network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    playerNetwork.RessurectComponent.StopCarryingPlayer(true);
                }
                else
                {
                    playerNetwork.SendP2P(message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
            }
            if (canvas == null)
            {
                canvas = ComponentManager<CanvasHelper>.Value;
            }
            if (playerNetwork.CarryingComponent.IsCarrying)
            {
                // The null-conditional call skips carried objects that have no stop handler.
                playerNetwork.CarryingComponent.CarriedObject.OnStopCarry?.Invoke(playerNetwork, true);
            }
        }
        playerNetwork.Stats.buffManager.ClearBuffs();
        playerNetwork.Stats.SendOnDeath();
    }

    public bool MouseLookIsActive()
    {
        // True only when both look axes are enabled.
        return mouseLookXScript.enabled && mouseLookYScript.enabled;
    }

    /// <summary>
    /// The Y camera script is not touched here; if either main script is missing, the call does
    /// nothing.
    /// </summary>
    public void SetMouseLookScripts(bool canLook)
    {
        if (mouseLookXScript != null && mouseLookYScript != null)
        {
            mouseLookXScript.enabled = mouseLookYScript.enabled = canLook;
        }
    }
    public void SetLockMouseLook(bool isLocked)
    {
        if (mouseLookXScript != null && mouseLookYScript != null)
        {
            mouseLookXScript.SetLocked(isLocked);
            mouseLookYScript.SetLocked(isLocked);
        }
    }

    public void MakeUnStuck()
    {
        // Moves up one unit at a time until the box is clear; an overlap 2.5 units deep needs
        // three steps.
        while (StuckTest())
        {
            transform.position += Vector3.up;
        }
    }

    private bool StuckTest()
    {
        // The box is centered on the player and rotated with it; it tests only the ground and raft
        // layers, and triggers are ignored.
        return Physics.CheckBox(transform.position, stuckSizeCheck / 2f, transform.rotation, (int)LayerMasks.MASK_GroundMask_Raft, QueryTriggerInteraction.Ignore);
    }

    private void InitializeInventory()
    {
        // Makes the inventory object part of the inventory menu, so it is shown and hidden
        // together with that menu.
        GameMenu inventoryMenu = FindObjectOfType<CanvasHelper>().GetMenu(MenuType.Inventory);
        if (inventoryMenu != null)
        {
            inventoryMenu.menuObjects.Add(ComponentManager<PlayerInventory>.Value.gameObject);
        }
    }

    /// <summary>
    /// Fades the screen to black and keeps the player invulnerable with fixed stats. After the
    /// delay it shows the wake-up prompt, and the first key press fades back in and sends the
    /// respawn completion.
    /// </summary>
    private IEnumerator RespawnWait(float timeDelayBeforePlayerCanMove)
    {
        waitingForRespawn = true;
        float timer = 0f;
        FadePanel fadePanel = SingletonGeneric<GameManager>.Singleton.sleepFadePanel;
        StartCoroutine(fadePanel.FadeToAlpha(1f, 1f));
        while (true)
        {
            // Reapplied every frame, so damage or stat drain during the wait is undone on the next
            // frame.
            playerStats.IsInvurnerable = true;
            if (fixedHealth != null)
            {
                playerStats.stat_health.Value = (float)fixedHealth;
            }
            if (fixedHunger != null)
            {
                playerStats.stat_hunger.Normal.Value = (float)fixedHunger;
            }
            if (fixedThurst != null)
            {
                playerStats.stat_thirst.Normal.Value = (float)fixedThurst;
            }
            timer += Time.deltaTime;
            if (timer >= timeDelayBeforePlayerCanMove)
            {
                // Shown every frame once the delay has passed, until a key is pressed.
                canvas.displayTextManager.ShowText(Helper.GetTerm("Game/WakeUp"), 0, true, 0);
                if (Input.anyKeyDown)
                {
                    playerStats.IsInvurnerable = false;
                    fixedHealth = null;
                    fixedHunger = null;
                    fixedThurst = null;
                    // Stops the fade-to-black in case it is still running, so the fade-in does not
                    // compete with it.
                    fadePanel.StopAllCoroutines();
                    StartCoroutine(fadePanel.FadeToAlpha(0f, 0.5f));
                    canvas.displayTextManager.HideDisplayTexts();
                    if (Raft_Network.IsHost)
                    {
                        playerNetwork.Network.RPC(new Message_NetworkBehaviour(Messages.Respawn_Complete, playerNetwork), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                        OnRespawnComplete();
                    }
                    else
                    {
                        playerNetwork.SendP2P(new Message_NetworkBehaviour(Messages.Respawn_Complete, playerNetwork), EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    }
                    // Leaving the loop runs the reset below once, which also clears
                    // waitingForRespawn.
                    break;
                }
            }
            yield return null;
        }
        playerStats.IsInvurnerable = false;
        fixedHealth = null;
        fixedHunger = null;
        fixedThurst = null;
        waitingForRespawn = false;
    }

    /// <summary>
    /// Waits, then kills the player. With the network, the host broadcasts PlayerKilled and kills
    /// locally, while a client only sends the message and does not call Kill here.
    /// </summary>
    public IEnumerator KillLater(float timeDelay, bool replicating, bool useNetwork)
    {
        yield return new WaitForSeconds(timeDelay);
        if (useNetwork)
        {
            Message_NetworkBehaviour message = new Message_NetworkBehaviour(Messages.PlayerKilled, playerNetwork);
            if (Raft_Network.IsHost)
            {
                playerNetwork.Network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                playerNetwork.PlayerScript.Kill(replicating);
            }
            else
            {
                playerNetwork.SendP2P(message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }
        }
        else
        {
            Kill(replicating);
        }
    }
}
