/*
 * Runs a player's building tool: on the local player, each frame it raycasts from the camera for a
 * build quad, positions and tints a ghost block, and handles rotating, mirroring, picking a block
 * from the world and upgrading blocks. A click either builds at once and broadcasts the result
 * (host) or sends a place request to the host (client). CreateBlock is the path that instantiates
 * a real block, assigns its object and network indices, adds it to the static placedBlocks list
 * shared by all instances, and fires the place callbacks. RemoveBlock starts a coroutine that also
 * removes neighbours left unstable, one after another. Deserialize applies incoming create, place,
 * upgrade, remove, health and reinforce messages. Start caches the references that Update relies
 * on, then deactivates the object.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System;
using Steamworks;

public class BlockCreator : MonoBehaviour_Network, SceneEventInterface
{
    /// <summary>
    /// Invoked by CreateBlock only for builds that are not replicated, with false and the hotbar
    /// slot index, and by CreateNewGameLayout with true and -1. The scene-unload handler does not
    /// clear it.
    /// </summary>
    public static Action<Block, Network_Player, bool, int> PlaceBlockCallStack;
    /// <summary>
    /// Invoked by CreateBlock for every build, with the replicating flag and hotbar slot index, and
    /// by CreateNewGameLayout with true and -1.
    /// </summary>
    public static Action<Block, Network_Player, bool, int> PlaceBlockCallStackAlways;
    /// <summary>
    /// Receives the full list of blocks removed by one RemoveBlock call, including the unstable
    /// neighbours that went with it, together with the removing player, who may be null. Both
    /// remove delegates are set to null on scene unload.
    /// </summary>
    public static Action<List<Block>, Network_Player> RemoveBlockCallStack;
    public static Action<List<Block>, Network_Player> RemoveBlockCallStackAlways;

    /// <summary>
    /// Shared by all BlockCreator instances. Destroyed blocks leave null entries until the loop at
    /// the end of RemoveBlockCoroutine prunes them, which is why every scan over this list skips
    /// null.
    /// </summary>
    private static List<Block> placedBlocks = new List<Block>();
    /// <summary>
    /// Static, so only the first instance to start with an empty list fills it from ItemManager.
    /// </summary>
    private static List<Item_Base> buildableItems = new List<Item_Base>();

    /// <summary>
    /// Highest local Y of any block built through CreateBlock. FloorCount is derived from it in
    /// half-floor steps. Both are reset to 1 on scene unload.
    /// </summary>
    public static float MaxHeight;
    public static int FloorCount;
    /// <summary>
    /// Incremented by CreateBlock for items whose name contains "Foundation" and by
    /// CreateNewGameLayout, reset to 0 on unload. It is never decremented here when a block is
    /// removed.
    /// </summary>
    public static int FoundationCount;

    #region ColliderBuildModeAny

    [UnityEngine.HideInInspector]
    public bool aimingWithPlaceable;

    [SerializeField]
    private ColliderPrefabEnabler colliderPrefabEnablerPrefab;

    [SerializeField]
    private ColliderPrefabEnabler colliderPrefabEnabler;

    #endregion
    #region Particles
    [SerializeField]
    private ParticleSystem blockBuildParticles;
    [SerializeField]
    private ParticleSystem blockBuildParticlesPlaceable;
    [SerializeField]
    private static ParticleSystem blockBuildParticlesPlaceableStatic;
    [SerializeField]
    private ParticleSystem blockBreakParticles;
    [SerializeField]
    private static ParticleSystem blockBreakParticlesStatic;
    #endregion

    /// <summary>
    /// Build grid units. HalfBlockSize is 0.75 and HalfFloorHeight is 1.21. SnapBuildPosition
    /// rounds X and Z to multiples of 0.75 and Y to multiples of 1.21.
    /// </summary>
    public const float BlockSize = 1.5f;
    public const float HalfBlockSize = BlockSize * 0.5f;
    public const float FullFloorHeight = 2.42f;
    public const float HalfFloorHeight = FullFloorHeight * 0.5f;
    public static float blockRemoveInterval = 0.5f;
    public static float blockRemoveTimer = blockRemoveInterval;

    [FMODUnity.EventRef]
    [SerializeField]
    private string eventRef_createBlock = string.Empty;
    [FMODUnity.EventRef]
    [SerializeField]
    private string eventRef_placeBlock = string.Empty;

    /// <summary>
    /// Shared network reference used by the static remove and health helpers. It is nulled on scene
    /// unload, so CreateBlock and the RemoveBlock message handler fetch it again when it is null.
    /// </summary>
    private static Raft_Network network;
    private Network_Player playerNetwork;
    [UnityEngine.HideInInspector]
    public Block selectedBlock;
    private Item_Base selectedBuildableItem;
    private Block selectedBuildablePrefab;
    private CanvasHelper canvas;
    private PlayerInventory playerInventory;
    /// <summary>
    /// quadAtCursor, quadSurface and quadHit are written together by GetQuadAtCursor each frame.
    /// quadSurface's dpsType chooses which prefab variant of the selected item is built.
    /// </summary>
    private BlockQuad quadAtCursor;
    private BlockSurface quadSurface;
    RaycastHit quadHit;

    #region Rotation

    /// <summary>
    /// Degrees of yaw per unit of the Mouse X axis while rotating freely. For example, a Mouse X
    /// reading of 0.4 turns the ghost by 2 degrees that frame.
    /// </summary>
    private const float rotateDegreeSmooth = 5f;
    /// <summary>
    /// Seconds the Rotate key has been held. A release before 0.2 seconds counts as a tap and
    /// snap-rotates instead of free-rotating.
    /// </summary>
    private float rotationKeyAccumulation = 0f;

    #endregion

    #region BlockPlacementRestrictions

    private RaftCollisionManager collisionManager;

    #endregion

    [UnityEngine.HideInInspector]
    public BuildMenu buildMenu;

    /// <summary>
    /// Parent transform of every ghost and built block. All local positions and rotations in
    /// messages and snapping are relative to it.
    /// </summary>
    private static Transform lockedBuildPivot;
    private static RaftBounds raftBounds;

    /// <summary>
    /// Cooldown for building while LMB is held. Each quick build sets it to 0.25 seconds, and
    /// Update counts it down to 0 on every instance.
    /// </summary>
    private float quickBuildTimer = 0f;
    public float buildDelay = 2f;

    private bool isRotating;

    public bool IsRotating => isRotating;

    private static GameManager gameManager;

    /// <summary>
    /// A struct held in a field, so its methods change this stored copy in place. Copying it into a
    /// local variable would detach the ghost and target references from the builder.
    /// </summary>
    public UpgradePreviewData upgradePreview;

    /// <summary>
    /// Caches the locked pivot if the GameManager already exists. CreateBlock fetches it again
    /// later if this left it null.
    /// </summary>
    void Awake()
    {
        if (SingletonGeneric<GameManager>.Singleton != null)
        {
            lockedBuildPivot = SingletonGeneric<GameManager>.Singleton.lockedPivot;
        }

        // The builder lives under a Network_Player. Whether that player is local decides most of
        // what Update and CreateBlock do.
        playerNetwork = GetComponentInParent<Network_Player>();
    }
    /// <summary>
    /// Collects the shared references, creates a foundation ghost on every instance, sets up menu,
    /// particles and third-person hooks on the local player only, and then deactivates the builder
    /// object.
    /// </summary>
    void Start()
    {
        if (buildableItems == null || buildableItems.Count == 0)
        {
            buildableItems = ItemManager.GetBuildableItems();
        }

        collisionManager = ComponentManager<RaftCollisionManager>.Value;
        network = ComponentManager<Raft_Network>.Value;
        playerInventory = playerNetwork.Inventory;
        canvas = ComponentManager<CanvasHelper>.Value;
        raftBounds = ComponentManager<RaftBounds>.Value;
        gameManager = SingletonGeneric<GameManager>.Singleton;

        // quadSurface is still null at this point, so the Default surface variant of the
        // foundation is used for the first ghost.
        SetBlockTypeToBuild("Block_Foundation");

        if (playerNetwork.IsLocalPlayer)
        {
            // Only the local player's particle systems are published to the static fields used by
            // DestroyBlock.
            blockBreakParticlesStatic = blockBreakParticles;
            blockBuildParticlesPlaceableStatic = blockBuildParticlesPlaceable;

            buildMenu = ComponentManager<BuildMenu>.Value;
            buildMenu.Initialize(this);

            //Set Collider Build Mode Any
            colliderPrefabEnabler = Instantiate(colliderPrefabEnablerPrefab, playerNetwork.Camera.transform);
            colliderPrefabEnabler.transform.localPosition = Vector3.zero;

            // Keeps the cursor collider's size in step with switches between first and third
            // person.
            playerNetwork.currentModel.thirdPersonSettings.OnThirdpersonModelChange += OnThirdPersonModelChange;
        }

        // The builder starts inactive. Update and OnDisable run only once something activates the
        // object again.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Drives the local player's building for one frame. The steps run in order: find the quad,
    /// refresh the ghost, show hints, handle the menu and block pick, handle upgrade mode, then
    /// rotate, mirror, position and validate the ghost, and finally place it on a click.
    /// </summary>
    void Update()
    {
        // The cooldown counts down before the local-player check, so it also ticks on remote
        // players' builders.
        if (quickBuildTimer > 0f)
        {
            quickBuildTimer -= Time.deltaTime;
            if (quickBuildTimer < 0f)
            {
                quickBuildTimer = 0f;
            }
        }

        if (!playerNetwork.IsLocalPlayer)
        {
            return;
        }

        //Update Collider Build Mode Any
        colliderPrefabEnabler.ShowCollider();

        // Raycast to get the currently pointed at quad 
        quadAtCursor = GetQuadAtCursor();

        // Recreates the ghost when an item is selected but the ghost or prefab is gone, for
        // example after a build or when the current surface had no prefab variant.
        if (selectedBuildableItem != null)
        {
            if (selectedBlock == null || selectedBuildablePrefab == null)
            {
                SetBlockTypeToBuild(selectedBuildableItem.UniqueName);
            }
        }

        // The build-menu hint uses display slot 1 and is shown only while no placeable is being
        // held and no menu is open.
        if ((selectedBlock == null || !selectedBlock.buildableItem.settings_buildable.Placeable) && CanvasHelper.ActiveMenu == MenuType.None)
        {
            canvas.displayTextManager.ShowText(Helper.GetTerm("Game/BuildMenu"), MyInput.Keybinds["RMB"].MainKey, 1);
        }
        else
        {
            canvas.displayTextManager.HideDisplayTexts(1);
        }

        // Opens build menu
        if (MyInput.GetButtonDown("RMB") && CanvasHelper.ActiveMenu == MenuType.None)
        {
            // The menu opens only when not holding a placeable, so right-click stays free while a
            // placeable is in hand. Releasing RMB closes the menu again.
            if (selectedBlock == null || !selectedBlock.buildableItem.settings_buildable.Placeable)
            {
                canvas.OpenMenuCloseOther(MenuType.BuildMenu);
                upgradePreview.ResetPreview();
            }
        }
        // Closes build menu when releasing RMB
        else if (MyInput.GetButtonUp("RMB") && CanvasHelper.ActiveMenu == MenuType.BuildMenu)
        {
            canvas.CloseMenu(MenuType.BuildMenu);
        }

        // Pick building in place from world
        if (CanvasHelper.ActiveMenu == MenuType.None)
        {
            HandleBlockPick();
        }

        // With no ghost, the builder is either in upgrade mode, when the held item is one of the
        // upgrade items, or idle, in which case any upgrade preview is cleared.
        // IsBuildableItemUpgradeItem handles a null item.
        if (selectedBlock == null)
        {
            if (CanvasHelper.ActiveMenu == MenuType.None && IsBuildableItemUpgradeItem(selectedBuildableItem))
            {
                HandleUpgrade();
            }
            else
            {
                upgradePreview.ResetPreview();
            }
            return;
        }

        aimingWithPlaceable = selectedBuildableItem.settings_buildable.Placeable;
        // Item index 237 and collection-net items are treated as non-placeable for hint layout
        // even when their settings mark them as placeable.
        if (selectedBuildableItem.UniqueIndex == 237 || Block.IsBlockIndexCollectionNet(selectedBuildableItem.UniqueIndex))
        {
            aimingWithPlaceable = false;
        }

        // Show or hide 'ghost' block
        SetGhostBlockVisibility(quadAtCursor != null);



        // No quad to build to, return
        if (quadAtCursor == null || selectedBuildablePrefab == null)
        {
            // Losing the target quad ends any free rotation in progress and gives mouse look back
            // to the player.
            if (isRotating)
            {
                isRotating = false;
                playerNetwork.PlayerScript.SetMouseLookScripts(true);
            }
            return;
        }
        
        // Picks the item's prefab variant for the surface type under the cursor. Null means the
        // item cannot go on this kind of surface, so the ghost and its hints are hidden.
        Block selectedBlockPrefab = selectedBuildableItem.settings_buildable.GetBlockPrefab(quadSurface.dpsType);


        if (selectedBlockPrefab == null)
        {
            SetGhostBlockVisibility(false);
            canvas.displayTextManager.HideDisplayTexts(1);
            return;
        }

        // When the surface needs a different variant than the current ghost, the ghost is rebuilt
        // from the variant's own item. This runs after GetQuadAtCursor, so SetBlockTypeToBuild
        // sees the new quadSurface.
        if (selectedBlock.dpsType != selectedBlockPrefab.dpsType)
        {
            SetBlockTypeToBuild(selectedBlockPrefab.buildableItem.UniqueName);
        }

        // Rotation runs before positioning because SetGhostBlockPositionAndRotation reads the
        // stored rotation value that rotating updates.
        HandleRotationOfSelectedBlock();


        // Mirroring
        HandleMirroredVersion();


        // Ghost block position and rotation
        SetGhostBlockPositionAndRotation();


        // Check if we can build
        BuildError error = CanBuildBlock(selectedBlock);

        // Problems the player can resolve by moving the ghost, or by gathering resources, tint it
        // red. Unknown and in-menu states hide the ghost. A same-position overlap either hides it
        // or turns it red, depending on the item's HideWhenOverlapSamePos.
        if (error == BuildError.PositionOccupied)
        {
            selectedBlock.occupyingComponent.SetNewMaterial(gameManager.ghostMaterialRed);
        }
        else if (error == BuildError.PositionOccupied_Same)
        {
            if (selectedBlock.buildableItem.settings_buildable.HideWhenOverlapSamePos)
            {
                SetGhostBlockVisibility(false);
            }
            else
            {
                selectedBlock.occupyingComponent.SetNewMaterial(gameManager.ghostMaterialRed);
            }
        }
        else if (error == BuildError.UnKnown)
        {
            SetGhostBlockVisibility(false);
        }
        else if (error == BuildError.InWater)
        {
            selectedBlock.occupyingComponent.SetNewMaterial(gameManager.ghostMaterialRed);
        }
        else if (error == BuildError.InMenu)
        {
            SetGhostBlockVisibility(false);
        }
        else if (error == BuildError.NoResources)
        {
            selectedBlock.occupyingComponent.SetNewMaterial(gameManager.ghostMaterialRed);
        }
        else if (error == BuildError.NotStable)
        {
            selectedBlock.occupyingComponent.SetNewMaterial(gameManager.ghostMaterialRed);
        }
        else if (error == BuildError.None)
        {
            selectedBlock.occupyingComponent.SetNewMaterial(gameManager.ghostMaterialGreen);
        }

        // Placeables put the rotate hint in slot 1 and the mirror hint in slot 2. Other blocks use
        // slots 2 and 3, because slot 1 holds the build-menu hint.
        if (error != BuildError.InMenu)
        {
            if (selectedBlock.gameObject.activeInHierarchy)
            {
                int actionIndex = aimingWithPlaceable ? 1 : 2;

                if (selectedBlock.isRotateable)
                {
                    if (selectedBlock.canRotateFreely)
                    {
                        canvas.displayTextManager.ShowText(Helper.GetTerm("Game/RotateSmooth"), MyInput.Keybinds["Rotate"].MainKey, actionIndex);
                    }
                    else
                    {
                        canvas.displayTextManager.ShowText(Helper.GetTerm("Controls/Rotate"), MyInput.Keybinds["Rotate"].MainKey, actionIndex);
                    }
                }
                
                if (selectedBlock.buildableItem.settings_buildable.MirroredVersion != null)
                {
                    canvas.displayTextManager.ShowText(Helper.GetTerm("Controls/Mirror"), MyInput.Keybinds["Mirror"].MainKey, actionIndex + 1);
                }
            }
        }
        else
        {
            canvas.displayTextManager.HideDisplayTexts();
        }

        // Only a fully valid ghost can be placed. Every other state has already been shown through
        // the ghost's tint or visibility.
        if (error != BuildError.None)
        {
            return;
        }

        // Place block at ghost position
        bool canQuickBuild = !selectedBuildableItem.settings_buildable.Placeable && GeneralSettingsBox.AllowQuickBuild && MyInput.GetButton("LMB") && quickBuildTimer <= 0f;
        if (MyInput.GetButtonDown("LMB") || canQuickBuild)
        {
            if (canQuickBuild)
            {
                quickBuildTimer = 0.25f;
            }

            if (isRotating)
            {
                isRotating = false;
            }

            // The host assigns the block's object index and, only when the ghost has a networked
            // behaviour, the networked object and behaviour indices. It sends them to the others
            // with slot -1, then builds locally with the same values and its own hotbar slot.
            if (Raft_Network.IsHost)
            {
                Message_BlockCreator_PlaceBlock msgPlace = new Message_BlockCreator_PlaceBlock(Messages.BlockCreator_PlaceBlock, this,
                    selectedBuildableItem.UniqueIndex,
                    SaveAndLoad.GetUniqueObjectIndex(),
                    selectedBlock.networkedBehaviour != null ? SaveAndLoad.GetUniqueObjectIndex() : 0,
                    selectedBlock.networkedBehaviour != null ? NetworkUpdateManager.GetUniqueBehaviourIndex() : 0,
                    selectedBlock.transform.localPosition, 
                    selectedBlock.transform.localEulerAngles, 
                    -1, 
                    quadSurface.dpsType);

                playerNetwork.Network.RPC(msgPlace, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);

                CreateBlock(selectedBuildableItem,
                    msgPlace.LocalPosition,
                    msgPlace.LocalEuler,
                    msgPlace.dpsType,
                    playerNetwork.Inventory.hotbar.GetSelectedSlotIndex(),
                    false,
                    msgPlace.blockObjectIndex,
                    msgPlace.networkedObjectIndex,
                    msgPlace.networkedBehaviourIndex);
            }
            else
            {
                // A client sends zeros for all indices, plus its selected hotbar slot, and builds
                // nothing locally on this path. CreateBlock on the host turns each zero into a
                // fresh index, and the host's handler writes those indices back into the message.
                Message_BlockCreator_PlaceBlock msgPlace = new Message_BlockCreator_PlaceBlock(Messages.BlockCreator_PlaceBlock, 
                    this, 
                    selectedBuildableItem.UniqueIndex, 
                    0, 
                    0,
                    0,
                    selectedBlock.transform.localPosition, 
                    selectedBlock.transform.localEulerAngles, 
                    playerNetwork.Inventory.hotbar.GetSelectedSlotIndex(), 
                    quadSurface.dpsType);

                playerNetwork.SendP2P(msgPlace, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }

        }
    }
    /// <summary>
    /// Hides the cursor collider and all hints when the builder is disabled, and stops counting the
    /// player as aiming with a placeable. The null checks cover remote players' builders, where
    /// these objects are never set up.
    /// </summary>
    private void OnDisable()
    {
        //Update Collider Build Mode Any
        if (colliderPrefabEnabler != null)
        {
            colliderPrefabEnabler.HideCollider();
        }

        aimingWithPlaceable = false;

        if (canvas != null)
            canvas.displayTextManager.HideDisplayTexts();
    }

    /// <summary>
    /// On scene unload, resets the static counters and the remove callbacks and drops the network
    /// reference and placed-block list, so the next scene starts from an empty raft state. The
    /// place callbacks are left as they are.
    /// </summary>
    void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
    {
        if (sceneEvent == SceneEvent.Unload)
        {
            FoundationCount = 0;
            MaxHeight = 1f;
            FloorCount = 1;

            RemoveBlockCallStack = null;
            RemoveBlockCallStackAlways = null;

            network = null;
            placedBlocks.Clear();
        }
    }

    private void OnThirdPersonModelChange(bool newThirdPersonState)
    {
        if (colliderPrefabEnabler != null)
        {
            colliderPrefabEnabler.SetColliderSizeFromThirdpersonState(newThirdPersonState);
        }
    }

    /// <summary>
    /// Returns the live shared list rather than a copy, so changes by callers affect every builder.
    /// </summary>
    public static List<Block> GetPlacedBlocks()
    {
        return placedBlocks;
    }

    public static Block GetBlockByObjectIndex(uint objectIndex)
    {
        // Returns the first block with that object index, or null if none has it.
        return placedBlocks.Find(b => b.ObjectIndex == objectIndex);
    }

    /// <summary>
    /// The host broadcasts the removal and then removes the block itself. A client only asks the
    /// host, so on a client the block stays until a remove message is applied here. A null player
    /// is sent as ID 0.
    /// </summary>
    public static void RemoveBlockNetwork(Block block, Network_Player playerRemovingBlock, bool updateRaftBounds)
    {
        Message_BlockCreator_RemoveBlock msgRemove = new Message_BlockCreator_RemoveBlock(Messages.BlockCreator_RemoveBlock,
            network.GetLocalPlayer().BlockCreator,
            playerRemovingBlock == null ? new CSteamID(0) : playerRemovingBlock.steamID,
            block,
            updateRaftBounds);

        if (Raft_Network.IsHost)
        {
            network.RPC(msgRemove, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);

            RemoveBlock(block, playerRemovingBlock, updateRaftBounds);
        }
        else
        {
            network.SendP2P(network.HostID, msgRemove, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
    }
    /// <summary>
    /// Sends a block's current health and maximum health, which the caller has already changed
    /// locally, either from the host to everyone else or from a client to the host. Receivers apply
    /// both in the UpdateHealth case of Deserialize.
    /// </summary>
    public static void UpdateHealthNetwork(Block block)
    {
        if (network == null)
        {
            UnityEngine.Debug.LogWarning("Could not update health of block because network reference is null in block creator");
            return;
        }

        Message_BlockCreator_UpdateHealth msgRemove = new Message_BlockCreator_UpdateHealth(Messages.BlockCreator_UpdateHealth,
            network.GetLocalPlayer().BlockCreator,
            block.ObjectIndex,
            block.Health,
            block.MaxHealth);

        if (Raft_Network.IsHost)
        {
            network.RPC(msgRemove, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
        else
        {
            network.SendP2P(network.HostID, msgRemove, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
    }

    /// <summary>
    /// The coroutine runs on the GameManager because this method is static and builder objects are
    /// often inactive, and Unity cannot start a coroutine on an inactive object. With no active
    /// GameManager, nothing is removed.
    /// </summary>
    public static void RemoveBlock(Block block, Network_Player playerRemovingBlock, bool updateRaftBounds)
    {
        if (SingletonGeneric<GameManager>.Singleton != null && SingletonGeneric<GameManager>.Singleton.gameObject.activeInHierarchy)
        {
            SingletonGeneric<GameManager>.Singleton.StartCoroutine(RemoveBlockCoroutine(block, playerRemovingBlock, updateRaftBounds));
        }
    }
    /// <summary>
    /// Plays the break sound, waits for DestroyBlock to collect the block and any neighbours it
    /// left unstable, updates raft bounds, runs callbacks, refunds placeables to the local remover,
    /// destroys every collected block, and then prunes dead entries from placedBlocks.
    /// </summary>
    private static IEnumerator RemoveBlockCoroutine(Block block, Network_Player playerRemovingBlock, bool updateRaftBounds)
    {
        if (block != null)
        {
            // The last argument is true for foundations and collection nets, which the sound
            // manager can use to pick a different break sound.
            ComponentManager<SoundManager>.Value.PlayBlockBreak(block.transform.position, Block.IsBlockIndexFoundation(block.buildableItem.UniqueIndex) || Block.IsBlockIndexCollectionNet(block.buildableItem.UniqueIndex));
        }

        HashSet<Block> destroyedBlocksFilter = new HashSet<Block>();

        // Waits for the whole cascade, which can span several frames, so the callbacks receive the
        // complete set of removed blocks.
        yield return SingletonGeneric<GameManager>.Singleton.StartCoroutine(DestroyBlock(block, destroyedBlocksFilter));

        var destroyedBlocks = destroyedBlocksFilter.ToList();

        if (updateRaftBounds)
            raftBounds.RemovedWalkableBlocks(destroyedBlocks);

        // Callbacks run while the removed blocks are inactive but not yet destroyed, so they can
        // still read their data.
        if (RemoveBlockCallStack != null)
        {
            RemoveBlockCallStack(destroyedBlocks, playerRemovingBlock);
        }

        if (RemoveBlockCallStackAlways != null)
        {
            RemoveBlockCallStackAlways(destroyedBlocks, playerRemovingBlock);
        }

        for (int i = 0; i < destroyedBlocks.Count; i++)
        {
            var destroyedBlock = destroyedBlocks[i];

            if (destroyedBlock != null)
            {
                // Refunds happen only on the removing player's own machine, and only when both the
                // block the player removed and the collected block are placeables. The returned
                // item is skipped for item index 257, but the block's stored contents are still
                // returned.
                if (playerRemovingBlock != null && playerRemovingBlock.IsLocalPlayer)
                {
                    if (block.buildableItem.settings_buildable.Placeable && destroyedBlock.buildableItem.settings_buildable.Placeable)
                    {
                        if (destroyedBlock.itemToReturnOnDestroy != null && destroyedBlock.itemToReturnOnDestroy.UniqueIndex != 257)
                        {
                            playerRemovingBlock.Inventory.AddItem(destroyedBlock.itemToReturnOnDestroy.UniqueName, 1);
                        }

                        RemovePlaceables.ReturnItemsFromBlock(destroyedBlock, playerRemovingBlock, true);
                    }
                }

                if (destroyedBlock.networkedBehaviour != null)
                {
                    NetworkUpdateManager.RemoveBehaviour(destroyedBlock.networkedBehaviour);
                }

                // DestroyImmediate is used so the pruning loop below finds these entries already
                // null within the same frame.
                GameObject.DestroyImmediate(destroyedBlock.gameObject);
            }

        }

        // Stepping the index back after RemoveAt keeps the loop from skipping the entry that moves
        // into the removed slot.
        for (int i = 0; i < placedBlocks.Count; i++)
        {
            if (placedBlocks[i] == null)
            {
                placedBlocks.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// Removes one block and, one level at a time, every block left unstable by that removal. Each
    /// victim is added to destroyedBlocks before it is processed, so a block is never collected
    /// twice and the caller gets the full set. A null block collects nothing and only waits one
    /// frame.
    /// </summary>
    public static IEnumerator DestroyBlock(Block block, HashSet<Block> destroyedBlocks)
    {
        int? cellIndex = null;

        if (block != null)
        {
            // Temporarily activates the collision cell around the block and its neighbours, so the
            // stability checks below have colliders to test against. The activation is released
            // after the scan.
            if (ComponentManager<BlockCollisionConsolidator>.Value != null)
                cellIndex = ComponentManager<BlockCollisionConsolidator>.Value.TempActivateCellAndNeighbours(block.transform.position);

            if (block.buildableItem.settings_buildable.PlayParticlesWhenRemoved)
            {
                if (block.buildableItem.settings_buildable.Placeable)
                {
                    if (blockBuildParticlesPlaceableStatic != null)
                    {
                        blockBuildParticlesPlaceableStatic.transform.position = block.transform.position;
                        blockBuildParticlesPlaceableStatic.Play();
                    }
                }
                else
                {
                    // Break particles are skipped for item index 54.
                    if (blockBreakParticlesStatic != null && block.buildableItem.UniqueIndex != 54)
                    {
                        blockBreakParticlesStatic.transform.position = block.transform.position;
                        blockBreakParticlesStatic.Play(true);
                    }
                }
            }

            // The block is deactivated rather than destroyed, so it no longer supports its
            // neighbours but stays in placedBlocks until RemoveBlockCoroutine destroys it.
            block.gameObject.SetActive(false);
            destroyedBlocks.Add(block);
        }

        // The stability scan waits one frame, so it runs with the removed block already inactive.
        yield return null;

        List<Block> unstableBlocks = new List<Block>();

        if (block != null)
        {
            foreach (var placedBlock in placedBlocks)
            {
                if (placedBlock == block)
                    continue;

                if (placedBlock == null)
                    continue;

                // Only blocks within the removed block's UnstableCheckDistance are tested, or
                // within 3.5 units if it has no item. For example, with a distance of 3.5, a wall
                // 3 units away is checked and one 4 units away is not.
                float adjacentBlockCheckDistance = 3.5f;
                if (block.buildableItem != null)
                    adjacentBlockCheckDistance = block.buildableItem.settings_buildable.UnstableCheckDistance;

                if (Vector3.Distance(placedBlock.transform.position, block.transform.position) > adjacentBlockCheckDistance)
                    continue;

                if (destroyedBlocks.Contains(placedBlock))
                    continue;

                if (!placedBlock.IsStable())
                {
                    destroyedBlocks.Add(placedBlock);
                    unstableBlocks.Add(placedBlock);
                }
            }
        }

        // The temporary activation is released before recursing, and each nested call activates
        // its own cell again.
        if (cellIndex != null)
        {
            ComponentManager<BlockCollisionConsolidator>.Value.RemoveTempActivate((int)cellIndex);
        }

        // Nested calls run one after another, so an unstable block's own neighbours are tested
        // only after the one before it has finished.
        for (int i = 0; i < unstableBlocks.Count; i++)
        {
            yield return SingletonGeneric<GameManager>.Singleton.StartCoroutine(DestroyBlock(unstableBlocks[i], destroyedBlocks));
        }
    }

    /// <summary>
    /// Linear scan for the nearest foundation, or null when there is none. With ignoreYPosition,
    /// each block's height is replaced by the query height, so only horizontal distance counts.
    /// Ties keep the block found first.
    /// </summary>
    public static Block ClosestFoundationToPosition(Vector3 position, bool ignoreYPosition = false)
    {
        float closestDist = float.MaxValue;
        Block closestFoundation = null;

        for (int i = 0; i < placedBlocks.Count; i++)
        {
            Block block = placedBlocks[i];
            if (block == null)
            {
                continue;
            }

            if (!Block.IsBlockIndexFoundation(block.buildableItem.UniqueIndex))
            {
                continue;
            }
            Vector3 blockPos = block.transform.position;
            if (ignoreYPosition)
            {
                blockPos.y = position.y;
            }


            if (closestFoundation == null)
            {
                closestFoundation = block;
                closestDist = Vector3.Distance(blockPos, position);
            }
            else
            {
                float distance = Vector3.Distance(blockPos, position);
                if (distance < closestDist)
                {
                    closestDist = distance;
                    closestFoundation = block;
                }
            }
        }

        return closestFoundation;
    }
    /// <summary>
    /// Finds the nearest foundation, floor or raised floor, and reports through isHalfFloor whether
    /// the winner is a raised floor. isHalfFloor is reset to false on entry and is false when
    /// nothing is found.
    /// </summary>
    public static Block ClosestWalkableFloorToPosition(Vector3 position, bool excludeFloorsAbovePosition, ref bool isHalfFloor)
    {
        float closestDist = float.MaxValue;
        Block closest = null;
        isHalfFloor = false;

        for (int i = 0; i < placedBlocks.Count; i++)
        {
            Block block = placedBlocks[i];
            if (block == null)
            {
                continue;
            }

            bool isWalkable = Block.IsBlockIndexFoundation(block.buildableItem.UniqueIndex) || Block.IsBlockIndexFloor(block.buildableItem.UniqueIndex);
            bool blockIsHalfFloor = false;
            if (!isWalkable && Block.IsBlockIndexRaisedFloor(block.buildableItem.UniqueIndex))
            {
                isWalkable = true;
                blockIsHalfFloor = true;
            }
            if (!isWalkable)
            {
                continue;
            }

            Vector3 blockPos = block.transform.position;
            // A raised floor is measured from a point 1.21 units along its own up axis, rather
            // than from its origin.
            if (blockIsHalfFloor)
            {
                blockPos = block.transform.position + block.transform.up * HalfFloorHeight;
            }

            // Skips candidates whose measured point is more than 1.21 above the query. With the
            // query at y 0, a floor at y 2.42 is skipped, while a raised floor at y 0, measured at
            // 1.21, is kept.
            if (excludeFloorsAbovePosition && blockPos.y - position.y > HalfFloorHeight)
                continue;

            if (closest == null)
            {
                closest = block;
                isHalfFloor = blockIsHalfFloor;
                closestDist = Vector3.Distance(blockPos, position);
            }
            else
            {
                float distance = Vector3.Distance(blockPos, position);
                if (distance < closestDist)
                {
                    closestDist = distance;
                    closest = block;
                    isHalfFloor = blockIsHalfFloor;
                }
            }
        }

        return closest;
    }

    /// <summary>
    /// Rounds a local position to the build grid. With x at 1.0, 1.0 / 0.75 is 1.33, which rounds
    /// to 1, giving 0.75. With y at 2.0, 2.0 / 1.21 is 1.65, which rounds to 2, giving 2.42.
    /// Unity's RoundToInt sends exact halves to the even integer, so x at 1.125 gives 1.5 / 0.75 =
    /// 2 steps.
    /// </summary>
    public static void SnapBuildPosition(ref Vector3 position)
    {
        if (position.x != 0f)
        {
            position.x = Mathf.RoundToInt(position.x / HalfBlockSize) * HalfBlockSize;
        }
        if (position.z != 0f)
        {
            position.z = Mathf.RoundToInt(position.z / HalfBlockSize) * HalfBlockSize;
        }
        if (position.y != 0f)
        {
            position.y = Mathf.RoundToInt(position.y / HalfFloorHeight) * HalfFloorHeight;
        }
    }

    /// <summary>
    /// After this call the argument holds the snapped position in the pivot's local space, not a
    /// world position.
    /// </summary>
    public static void SnapBuildPositionWorldToLocalLockedPivot(ref Vector3 worldPosition)
    {
        worldPosition = WorldToLocalLockedPivot(worldPosition);
        SnapBuildPosition(ref worldPosition);
    }

    public static Vector3 WorldToLocalLockedPivot(Vector3 worldPosition)
    {
        return lockedBuildPivot.InverseTransformPoint(worldPosition);
    }

    /// <summary>
    /// Keeps only the angle around the prefab's perpendicular axis, zeroes the other two, and
    /// rounds that angle to a tenth of a snap step. With snapRotateAmount 90, a yaw of 93 gives 93
    /// / 90 × 10 = 10.33, which rounds to 10 and yields 90, while a yaw of 100 gives 11.1, which
    /// rounds to 11 and yields 99.
    /// </summary>
    public static void SnapBuildRotation(ref Vector3 euler, Block blockPrefab)
    {
        Axis axis = blockPrefab.perpendicularAxis;
        switch (axis)
        {
            case Axis.X:
            case Axis.NX:
                euler.z = euler.y = 0f;
                if (euler.x != 0f)
                {
                    euler.x = (Mathf.Round(euler.x / blockPrefab.snapRotateAmount * 10) / 10) * blockPrefab.snapRotateAmount;
                }
                break;
            case Axis.Y:
            case Axis.NY:
                euler.x = euler.z = 0f;
                if (euler.y != 0f)
                {
                    euler.y = (Mathf.Round(euler.y / blockPrefab.snapRotateAmount*10)/10) * blockPrefab.snapRotateAmount;
                }
                break;
            case Axis.Z:
            case Axis.NZ:
                euler.x = euler.y = 0f;
                if (euler.z != 0f)
                {
                    euler.z = (Mathf.Round(euler.z / blockPrefab.snapRotateAmount * 10) / 10) * blockPrefab.snapRotateAmount;
                }
                break;
            default:
                break;
        }
    }

    //SET BUILD TYPE
    public Item_Base GetCurrentBlockType()
    {
        return selectedBuildableItem;
    }
    public void SetBlockTypeToBuild(string uniqueBlockName)
    {
        Item_Base blockItem = ItemManager.GetItemByName(uniqueBlockName);
        SetBlockTypeToBuild(blockItem);
    }
    /// <summary>
    /// Replaces the ghost with a new one made from the item's prefab for the current surface, or
    /// for Default when there is no surface. If the item has no prefab for that surface, the ghost
    /// is removed but the item stays selected, so Update keeps retrying.
    /// </summary>
    public void SetBlockTypeToBuild(Item_Base buildableItem)
    {

        selectedBuildableItem = buildableItem;
        selectedBuildablePrefab = selectedBuildableItem.settings_buildable.GetBlockPrefab(quadSurface == null ? DPS.Default : quadSurface.dpsType);

        if (selectedBuildablePrefab == null)
        {
            DestroyGhostBlock();
            return;
        }
        DestroyGhostBlock();

        // The ghost is created at world origin under the pivot. Update moves it onto the quad
        // before it is ever shown.
        Block block = Instantiate(selectedBuildablePrefab, Vector3.zero, selectedBuildablePrefab.transform.rotation, lockedBuildPivot);
        selectedBlock = block;

        if (selectedBlock.transform.parent != null)
        {
            // Takes pitch and roll from the pivot and yaw from the prefab, so the ghost sits level
            // with the raft.
            Vector3 newRotation = new Vector3(selectedBlock.transform.parent.eulerAngles.x, selectedBuildablePrefab.transform.eulerAngles.y, selectedBlock.transform.parent.eulerAngles.z);
            selectedBlock.transform.eulerAngles = newRotation;
        }

        selectedBlock.OnStartingPlacement();

        // Only the local player's ghost is tinted. The ghost always starts hidden, and Update
        // shows it and chooses its colour once a quad is found.
        if (selectedBlock.occupyingComponent != null && playerNetwork.IsLocalPlayer && gameManager != null)
        {
            selectedBlock.occupyingComponent.SetNewMaterial(gameManager.ghostMaterialRed);
        }

        SetGhostBlockVisibility(false);
    }

    public void SetGhostBlockVisibility(bool visible)
    {
        if (selectedBlock == null)
        {
            return;
        }

        selectedBlock.gameObject.SetActive(visible);
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so the reference is cleared at once to make
    /// later code this frame treat the ghost as gone.
    /// </summary>
    private void DestroyGhostBlock()
    {
        if (selectedBlock != null)
        {
            Destroy(selectedBlock.gameObject);
            selectedBlock = null;
        }
    }

    /// <summary>
    /// Lays a 2 by 2 square of foundations centred on the pivot, at ±0.75 on X and Z. It bypasses
    /// CreateBlock, so no cost, sound or MaxHeight change applies. Callbacks receive true and slot
    /// -1, and FoundationCount rises by 4.
    /// </summary>
    public void CreateNewGameLayout()
    {
        Item_Base foundationItem = ItemManager.GetItemByName("Block_Foundation");
        Vector3[] layoutPositions = new Vector3[4];
        layoutPositions[0] = new Vector3(-HalfBlockSize, 0, -HalfBlockSize);
        layoutPositions[1] = new Vector3(-HalfBlockSize, 0, HalfBlockSize);
        layoutPositions[2] = new Vector3(HalfBlockSize, 0, HalfBlockSize);
        layoutPositions[3] = new Vector3(HalfBlockSize, 0, -HalfBlockSize);

        for (int i = 0; i < 4; i++)
        {
            Block foundationPrefab = foundationItem.settings_buildable.GetBlockPrefab(DPS.Default);
            Block newBlock = Instantiate(foundationPrefab, layoutPositions[i], foundationPrefab.transform.rotation, lockedBuildPivot);
            newBlock.transform.localPosition = layoutPositions[i];
            newBlock.OnStartingPlacement();

            placedBlocks.Add(newBlock);
            newBlock.ObjectIndex = SaveAndLoad.GetUniqueObjectIndex();

            if (newBlock.networkedBehaviour != null)
            {
                // These behaviours get their indices from SetIndexForBehaviour, rather than from
                // explicit values as in CreateBlock.
                NetworkUpdateManager.SetIndexForBehaviour(newBlock.networkedBehaviour);
                NetworkUpdateManager.AddBehaviour(newBlock.networkedBehaviour);
            }

            newBlock.OnFinishedPlacement();
            if (PlaceBlockCallStack != null)
            {
                PlaceBlockCallStack(newBlock, playerNetwork, true, -1);
            }
            if (PlaceBlockCallStackAlways != null)
            {
                PlaceBlockCallStackAlways(newBlock, playerNetwork, true, -1);
            }

            FoundationCount++;
        }
    }

    //SPECIFIC BLOCK BUILD HANDLERS
    public Block CreateBlockCheat(Item_Base blockItem, Vector3 localBuildPosition, Vector3 localBuildRotation, DPS dpsType, int hotslotIndex)
    {
        if (!Raft_Network.IsHost)
        {
            return null;
        }

        var newBlock = CreateBlock(blockItem, localBuildPosition, localBuildRotation, dpsType, hotslotIndex, false, SaveAndLoad.GetUniqueObjectIndex(), SaveAndLoad.GetUniqueObjectIndex(), NetworkUpdateManager.GetUniqueBehaviourIndex());

        Message_BlockCreator_PlaceBlock msgPlace = new Message_BlockCreator_PlaceBlock(Messages.BlockCreator_PlaceBlock, this,
            blockItem.UniqueIndex, 
            newBlock.ObjectIndex, 
            newBlock.networkedBehaviour == null ? 0 : newBlock.networkedBehaviour.ObjectIndex,
            newBlock.networkedBehaviour == null ? 0 : newBlock.networkedBehaviour.BehaviourIndex,
            newBlock.transform.localPosition, 
            newBlock.transform.localEulerAngles, 
            hotslotIndex, 
            dpsType);

        playerNetwork.Network.RPC(msgPlace, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);

        return newBlock;
    }
    /// <summary>
    /// Builds one real block. With replicating false it also plays effects, charges or consumes
    /// items for the local player, fires PlaceBlockCallStack, and reselects the item so the player
    /// keeps building. An index of 0 means a fresh one is allocated here. It returns null for a
    /// null item or a missing prefab variant.
    /// </summary>
    public Block CreateBlock(Item_Base blockItem, Vector3 localBuildPosition, Vector3 localBuildRotation, DPS dpsType, int hotslotIndex, bool replicating, uint blockObjectIndex, uint networkedObjectIndex, uint networkedBehaviourIndex)
    {
        // References are fetched lazily so that messages arriving before Start has cached them can
        // still build.
        if (network == null)
        {
            network = ComponentManager<Raft_Network>.Value;
        }
        if (playerNetwork == null)
        {
            playerNetwork = GetComponentInParent<Network_Player>();
        }
        if (collisionManager == null)
        {
            collisionManager = ComponentManager<RaftCollisionManager>.Value;
        }
        if (lockedBuildPivot == null)
        {
            lockedBuildPivot = SingletonGeneric<GameManager>.Singleton.lockedPivot;
        }
        if (blockItem == null) {
            return null;
        }

        bool placeable = blockItem.settings_buildable.Placeable;
        Block blockPrefab = blockItem.settings_buildable.GetBlockPrefab(dpsType);
        if (blockPrefab == null)
        {
            UnityEngine.Debug.LogError("Unable to Create Block Prefab" + blockItem.UniqueName);
            return null;
        }

        // Only non-placeables are snapped to the grid and to rotation steps. Placeables keep the
        // exact position and rotation they were given.
        if (!placeable)
        {
            SnapBuildPosition(ref localBuildPosition);
            SnapBuildRotation(ref localBuildRotation, blockPrefab);
        }

        if (!replicating)
        {
            if (canvas != null)
            {
                canvas.displayTextManager.HideDisplayTexts();
            }
            if (playerNetwork != null)
            {
                playerNetwork.PlayerScript.SetMouseLookScripts(true);
            }
        }

        // Even a replicated build destroys this instance's ghost and resets its upgrade preview.
        DestroyGhostBlock();
        upgradePreview.ResetPreview();

        Block newBlock = Instantiate(blockPrefab, localBuildPosition, blockPrefab.transform.rotation, lockedBuildPivot);
        // Instantiate with a parent treats the position as world space, so the local position and
        // rotation are set again explicitly.
        newBlock.transform.localPosition = localBuildPosition;
        newBlock.transform.localEulerAngles = localBuildRotation;
        newBlock.OnStartingPlacement();

        if (!replicating)
        {
            if (placeable)
            {
                FMODUnity.RuntimeManager.PlayOneShot(eventRef_placeBlock, newBlock.transform.position);
                blockBuildParticlesPlaceable.transform.position = newBlock.transform.position;
                blockBuildParticlesPlaceable.Play();
            }
            else
            {
                FMODUnity.RuntimeManager.PlayOneShot(eventRef_createBlock, newBlock.transform.position);
                blockBuildParticles.transform.position = newBlock.transform.position;
                blockBuildParticles.Play();
            }

            // Non-placeables cost their recipe, taken from the local player's inventory only and
            // never in god mode. Placeables, and any build in god mode, play the point-place
            // animation instead. Placeables are taken from the hotbar slot further down.
            if (!placeable && !Cheat.UseGodMode)
            {
                if (playerNetwork.IsLocalPlayer)
                {
                    playerNetwork.Inventory.RemoveCostMultiple(newBlock.buildableItem.settings_recipe.NewCost);
                }
            }
            else
            {
                playerNetwork.Animator.SetAnimation(PlayerAnimation.Trigger_PointPlace, true);
            }
        }

        placedBlocks.Add(newBlock);
        if (newBlock.occupyingComponent != null)
        {
            // Restores the prefab's own materials, in case its occupying component carries a ghost
            // tint.
            newBlock.occupyingComponent.RestoreToDefaultMaterial();
        }

        if (blockObjectIndex == 0)
            blockObjectIndex = SaveAndLoad.GetUniqueObjectIndex();

        newBlock.ObjectIndex = blockObjectIndex;

        if (newBlock.networkedBehaviour != null)
        {
            if (networkedObjectIndex == 0)
                networkedObjectIndex = SaveAndLoad.GetUniqueObjectIndex();

            if (networkedBehaviourIndex == 0)
                networkedBehaviourIndex = NetworkUpdateManager.GetUniqueBehaviourIndex();

            newBlock.networkedBehaviour.ObjectIndex = networkedObjectIndex;
            newBlock.networkedBehaviour.BehaviourIndex = networkedBehaviourIndex;

            NetworkUpdateManager.AddBehaviour(newBlock.networkedBehaviour);
        }
        newBlock.OnFinishedPlacement();

        // Matches on the item name rather than on Block.IsBlockIndexFoundation, so every item
        // whose name contains "Foundation" is counted.
        if (newBlock.buildableItem.UniqueName.Contains("Foundation"))
        {
            FoundationCount++;
        }

        // For example, a block at local y 3.0 above a MaxHeight of 1 sets MaxHeight to 3.0, and
        // FloorCount becomes (int)(3.0 / 1.21) = 2.
        if (newBlock.transform.localPosition.y > MaxHeight)
        {
            MaxHeight = newBlock.transform.localPosition.y;
            FloorCount = Mathf.Clamp((int)(MaxHeight / HalfFloorHeight), 0, int.MaxValue);
        }

        // Clears the selection. Only the local, non-replicated branch below selects an item again.
        selectedBuildableItem = null;

        if (PlaceBlockCallStack != null && !replicating)
        {
            PlaceBlockCallStack(newBlock, playerNetwork, false, hotslotIndex);
        }
        if (PlaceBlockCallStackAlways != null)
        {
            PlaceBlockCallStackAlways(newBlock, playerNetwork, replicating, hotslotIndex);
        }

        // On clients the local position is written again after the callbacks, so any movement a
        // callback made is overwritten.
        if (!Raft_Network.IsHost)
        {
            newBlock.transform.localPosition = localBuildPosition;
        }

        // A placeable removes one item from the given hotbar slot. An empty slot reselects the
        // hotbar, while a slot with items left gets a fresh ghost. Slot -1, used by the host and
        // by messages, consumes nothing. A non-placeable simply gets a new ghost of the same item.
        if (!replicating && playerNetwork.IsLocalPlayer)
        {
            if (placeable)
            {
                selectedBlock = null;

                // If a value is set, use it to remove item from player inventory
                if (hotslotIndex >= 0)
                {
                    Slot selectedSlot = playerInventory.GetSlot(hotslotIndex);
                    if (!selectedSlot.IsEmpty)
                    {
                        selectedSlot.RemoveItem(1);
                    }
                    else
                    {
                        UnityEngine.Debug.Log("Can't remove placeable block, slot is empty");
                    }

                    if (selectedSlot.IsEmpty)
                    {
                        playerInventory.hotbar.ReselectCurrentSlot();
                    }
                    else
                    {
                        SetBlockTypeToBuild(blockItem.UniqueName);
                    }
                }
            }
            else
            {
                // Keep building
                SetBlockTypeToBuild(blockItem.UniqueName);
            }
        }

        // Returns the newest entry of the shared list, which is newBlock unless a callback added
        // another block.
        return placedBlocks.Last();
    }

    /// <summary>
    /// The plank length is applied only after CreateBlock returns, so the place callbacks still see
    /// the prefab's default length.
    /// </summary>
    public Block CreateDetailPlank(Item_Base blockItem, Vector3 localBuildPosition, Vector3 localBuildRotation, DPS dpsType, int hotslotIndex, bool replicating, uint blockObjectIndex, uint networkedObjectIndex, uint networkedBehaviourIndex, float length)
    {
        var block = CreateBlock(blockItem, localBuildPosition, localBuildRotation, dpsType, hotslotIndex, replicating, blockObjectIndex, networkedObjectIndex, networkedBehaviourIndex);

        if (block is Block_DetailPlank asDetailPlank)
        {
            asDetailPlank.lengthSetter.SetLength(length);
        }

        return block;
    }

    public Network_Player GetPlayerNetwork()
    {
        return playerNetwork;
    }

    /// <summary>
    /// When the local player selects the hammer with no ghost, or while holding a placeable ghost,
    /// the builder drops the surface and restores the build menu's last choice, or a foundation if
    /// there is none. With no build menu, nothing is selected.
    /// </summary>
    public void OnHammerSelect()
    {
        if (playerNetwork == null)
        {
            return;
        }

        if (playerNetwork.IsLocalPlayer)
        {
            if (selectedBlock == null || (selectedBlock.buildableItem != null && selectedBlock.buildableItem.settings_buildable.Placeable))
            {
                quadSurface = null;
                if (buildMenu != null)
                {
                    if (buildMenu.lastSelectedBuildabe == null)
                    {
                        SetBlockTypeToBuild("Block_Foundation");
                        return;
                    }

                    SetBlockTypeToBuild(buildMenu.lastSelectedBuildabe.UniqueName);
                }
            }
        }
    }

    /// <summary>
    /// Removes the ghost and the upgrade preview on every instance, but notifies the build menu
    /// only for the local player.
    /// </summary>
    public void OnHammerDeselect()
    {
        DestroyGhostBlock();
        upgradePreview.ResetPreview();
        if (playerNetwork != null)
        {
            if (playerNetwork.IsLocalPlayer)
            {
                if (buildMenu != null)
                {
                    buildMenu.OnHammerDeselect();
                }
            }
        }
    }

    /// <summary>
    /// A local Y below -0.5 counts as in water. The stability and overlap checks run on the ghost
    /// at its current position, and the resource check runs last.
    /// </summary>
    private BuildError CanBuildBlock(Block block)
    {
        if (block == null)
        {
            return BuildError.UnKnown;
        }
        if (CanvasHelper.ActiveMenu != MenuType.None)
        {
            return BuildError.InMenu;
        }
        if (block.transform.localPosition.y < -0.5f)
        {
            return BuildError.InWater;
        }
        if (!block.IsStable())
        {
            return BuildError.NotStable;
        }
        OverlappType overlapType = block.IsOverlapping();
        if (overlapType == OverlappType.Overlapp)
        {
            return BuildError.PositionOccupied;
        }
        else if (overlapType == OverlappType.Overlapp_Same)
        {
            return BuildError.PositionOccupied_Same;
        }
        if (!HasEnoughResourcesToBuild(block))
        {
            return BuildError.NoResources;
        }
        return BuildError.None;
    }

    /// <summary>
    /// A null cost is never affordable. In god mode any non-null cost passes, and otherwise each
    /// entry must be covered by the inventory, so an empty array passes.
    /// </summary>
    public bool HasEnoughResourcesToBuild(CostMultiple[] buildCost)
    {
        if (buildCost == null)
        {
            return false;
        }
        if (!Cheat.UseGodMode)
        {
            foreach (CostMultiple cost in buildCost)
            {
                if (!cost.HasEnoughInInventory(playerInventory))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Placeables always pass because they come out of a hotbar slot, not out of recipe materials.
    /// </summary>
    public bool HasEnoughResourcesToBuild(Block block)
    {
        if (block == null)
        {
            return false;
        }

        // Placeable blocks are always allowed
        if (block.buildableItem.settings_buildable.Placeable)
        {
            return true;
        }
        return HasEnoughResourcesToBuild(block.buildableItem.settings_recipe.NewCost);
    }

    /// <summary>
    /// Blocks that can only snap rotate by rotateAmount when Rotate is pressed. For free rotation,
    /// a press freezes mouse look, holding past 0.2 seconds turns the ghost with mouse X every
    /// frame, and a release restores mouse look, snap-rotating first if the key was only tapped.
    /// </summary>
    private void HandleRotationOfSelectedBlock()
    {
        if (selectedBlock.isRotateable)
        {
            if (MyInput.GetButtonDown("Rotate"))
            {
                if (selectedBlock.canRotateFreely)
                {
                    isRotating = true;
                    playerNetwork.PlayerScript.SetMouseLookScripts(false);
                }
                else
                {
                    RotateBlock(selectedBlock, selectedBlock.rotateAmount, true);
                }
            }
            if (selectedBlock.canRotateFreely)
            {
                float minTimeToRotate = 0.2f;
                if (MyInput.GetButton("Rotate"))
                {
                    rotationKeyAccumulation += Time.deltaTime;
                    if (rotationKeyAccumulation >= minTimeToRotate)
                    {
                        // Horizontal
                        float rotX = UnityEngine.Input.GetAxis("Mouse X");
                        RotateBlock(selectedBlock, rotX * rotateDegreeSmooth, false);
                    }
                }

                if (MyInput.GetButtonUp("Rotate"))
                {
                    if (rotationKeyAccumulation < minTimeToRotate)
                    {
                        // Quick press of key = snap rotate
                        RotateBlock(selectedBlock, selectedBlock.rotateAmount, true);
                    }
                    // Reset values
                    rotationKeyAccumulation = 0f;
                    isRotating = false;
                    playerNetwork.PlayerScript.SetMouseLookScripts(true);
                }
            }
        }
    }
    /// <summary>
    /// Swaps the ghost for the mirrored item's ghost on each Mirror press. The mirrored item's own
    /// MirroredVersion decides what the next press leads to.
    /// </summary>
    private void HandleMirroredVersion()
    {
        if (selectedBlock != null && selectedBlock.buildableItem.settings_buildable.MirroredVersion != null)
        {
            Item_Base mirroredBlockItem = selectedBlock.buildableItem.settings_buildable.MirroredVersion;
            if (MyInput.GetButtonDown("Mirror"))
            {
                SetBlockTypeToBuild(mirroredBlockItem);
            }
        }
    }

    /// <summary>
    /// Looks for a block within twice UseDistance that the held upgrade item can turn into another
    /// item, shows that result as a ghost tinted by affordability, and sends the upgrade on a click
    /// or quick build. Every miss clears the preview, so the target's renderers reappear.
    /// </summary>
    private void HandleUpgrade()
    {
        if (Helper.HitAtCursor(out RaycastHit hit, Player.UseDistance * 2f, LayerMasks.MASK_Block))
        {
            Block block = hit.transform.GetComponentInParent<Block>();
            if(block != null && block.buildableItem != null)
            {
                if(block.buildableItem.settings_buildable.Upgrades.HasUpgrades())
                {
                    Item_Base foundItem = block.buildableItem.settings_buildable.Upgrades.GetNewItemFromUpgradeItem(selectedBuildableItem);

                    upgradePreview.ShowPreview(block, foundItem);
                    // The cost checked is the recipe of the ghost, that is, of the upgraded block.
                    bool enoughResources = HasEnoughResourcesToBuild(upgradePreview.ghostBlock);
                    upgradePreview.SetMaterialFromResources(enoughResources);

                    if(enoughResources && upgradePreview.block != null && upgradePreview.ghostBlock != null)
                    {
                        bool canQuickBuild = GeneralSettingsBox.AllowQuickBuild && MyInput.GetButton("LMB") && quickBuildTimer <= 0f;
                        if (MyInput.GetButtonDown("LMB") || canQuickBuild)
                        {
                            if (canQuickBuild)
                            {
                                quickBuildTimer = 0.25f;
                            }

                            if (foundItem == null)
                                return;

                            Block foundItemPrefab = foundItem.settings_buildable.GetBlockPrefab(upgradePreview.block.dpsType);
                            if (foundItemPrefab == null)
                                return;

                            // Carries the old block's object index, the upgrade item and the
                            // upgrading player's ID, so receivers can find the block to replace
                            // and the player to credit. Only the host fills in new indices, and
                            // the slot index is always -1.
                            Message_BlockCreator_UpgradeBlock msgUpgrade = new Message_BlockCreator_UpgradeBlock(Messages.BlockCreator_UpgradeBlock, this,
                                foundItemPrefab.buildableItem.UniqueIndex,
                                Raft_Network.IsHost ? SaveAndLoad.GetUniqueObjectIndex() : 0,
                                Raft_Network.IsHost && foundItemPrefab.networkedBehaviour != null ? SaveAndLoad.GetUniqueObjectIndex() : 0,
                                Raft_Network.IsHost && foundItemPrefab.networkedBehaviour != null ? NetworkUpdateManager.GetUniqueBehaviourIndex() : 0,
                                upgradePreview.block.transform.localPosition,
                                upgradePreview.block.transform.localEulerAngles,
                                -1,
                                upgradePreview.block.dpsType,
                                upgradePreview.block.ObjectIndex,
                                selectedBuildableItem.UniqueIndex,
                                playerNetwork.steamID.m_SteamID);

                            if (Raft_Network.IsHost)
                            {
                                // The host broadcasts only when its own upgrade succeeded. A
                                // client just sends the request and waits.
                                if (UpgradeBlock(foundItemPrefab.buildableItem, msgUpgrade.LocalPosition, msgUpgrade.LocalEuler, msgUpgrade.dpsType, msgUpgrade.hotSlotIndex, false,
                                    msgUpgrade.blockObjectIndex,
                                    msgUpgrade.networkedObjectIndex,
                                    msgUpgrade.networkedBehaviourIndex,
                                    upgradePreview.block,
                                    selectedBuildableItem,
                                    playerNetwork) != null)
                                {
                                    playerNetwork.Network.RPC(msgUpgrade, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                                }
                            }
                            else
                            {
                                playerNetwork.Network.SendP2P(playerNetwork.Network.HostID, msgUpgrade, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                            }
                        }
                    }
                }
                else
                {
                    upgradePreview.ResetPreview();
                }
            }
            else
            {
                upgradePreview.ResetPreview();
            }
        }
        else
        {
            upgradePreview.ResetPreview();
        }
    }
    /// <summary>
    /// Builds the new block through CreateBlock and carries over the Reinforced flag between
    /// foundations. On the host, it also removes wall placeables hanging on the old block. It then
    /// destroys the old block through this builder's player and reselects the upgrade item, because
    /// CreateBlock had switched the selection to the new block's item. It returns null if any input
    /// is null or the build failed.
    /// </summary>
    private Block UpgradeBlock(Item_Base newBlockItem, Vector3 localBuildPosition, Vector3 localBuildRotation, DPS dpsType, int hotslotIndex, bool replicating,
        uint blockObjectIndex,
        uint networkedObjectIndex,
        uint networkedBehaviourIndex,
        Block oldBlock,
        Item_Base upgradeItem,
        Network_Player playerUpgrading)
    {
        if (oldBlock != null && newBlockItem != null && upgradeItem != null)
        {
            Block newBlock = CreateBlock(newBlockItem, localBuildPosition, localBuildRotation, dpsType, hotslotIndex, replicating, blockObjectIndex, networkedObjectIndex, networkedBehaviourIndex);
            if (newBlock == null)
            {
                return null;
            }

            if (newBlock is Block_Foundation asFoundation && oldBlock is Block_Foundation asOldFoundation)
            {
                if (asOldFoundation != null && asFoundation != null)
                {
                    asFoundation.Reinforced = asOldFoundation.Reinforced;
                }
            }

            // Break down small posts attached to old block
            if (Raft_Network.IsHost && oldBlock.buildableItem.settings_buildable.ReturnPlaceablesWhenUpgraded)
            {
                foreach (var oldBlockAdvCollider in oldBlock.occupyingComponent.allAdvBoxColliders)
                {
                    if (oldBlockAdvCollider == null)
                        continue;

                    foreach (var collision in Helper.GetCollisions(oldBlockAdvCollider, LayerMasks.MASK_Block, oldBlock.occupyingComponent.allAdvBoxColliders.ToArray()))
                    {
                        if (collision == null)
                        {
                            continue;
                        }

                        Block collisionBlock = collision.GetComponent<Block>();
                        if (collisionBlock == null)
                        {
                            collisionBlock = collision.GetComponentInParent<Block>();
                        }
                        if (collisionBlock == null)
                        {
                            continue;
                        }
                        if (!collisionBlock.buildableItem.settings_buildable.Placeable)
                        {
                            continue;
                        }

                        if (collisionBlock.dpsType != DPS.Wall)
                        {
                            continue;
                        }

                        if (collisionBlock.stableComponent == null)
                            continue;

                        // Collider blocks touching foundation

                        foreach (var placeableGizmoCol in collisionBlock.stableComponent.requiredGizmoColliders)
                        {
                            if (placeableGizmoCol == null)
                                continue;

                            bool wasTargetColliderAttachedToOldBlock = false;
                            foreach (var attachedToColliderBLocks in placeableGizmoCol.GetOverlaps(false, LayerMasks.MASK_Block, 1f))
                            {
                                if (attachedToColliderBLocks == null)
                                    continue;

                                Block attachedToColliderBlock = attachedToColliderBLocks.GetComponent<Block>();
                                if (attachedToColliderBlock == null)
                                {
                                    attachedToColliderBlock = attachedToColliderBLocks.GetComponentInParent<Block>();
                                }

                                if (attachedToColliderBlock == null)
                                    continue;

                                if (attachedToColliderBlock == oldBlock)
                                {
                                    RemoveBlockNetwork(collisionBlock, playerUpgrading, false);
                                    wasTargetColliderAttachedToOldBlock = true;
                                    // One matching collider is enough, so the search stops and
                                    // moves on to the next colliding block.
                                    break;
                                }
                            }

                            if (wasTargetColliderAttachedToOldBlock)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            if (playerNetwork == null)
            {
                playerNetwork = GetComponentInParent<Network_Player>();
            }

            if (playerNetwork != null)
            {
                // The old block is removed through this builder's own player's axe script, even
                // when the upgrade came from a different player.
                playerNetwork.AxeScript.DestroyBlock(oldBlock, true);
            }

            upgradePreview.ResetPreview();

            SetBlockTypeToBuild(upgradeItem);

            return newBlock;
        }
        return null;
    }

    public bool IsBuildableItemUpgradeItem(Item_Base buildableItem)
    {
        // Items 546, 547 and 548 are the only ones treated as upgrade tools, which switches Update
        // into upgrade mode.
        return (buildableItem != null && (buildableItem.UniqueIndex == 546 || buildableItem.UniqueIndex == 547 || buildableItem.UniqueIndex == 548));
    }

    /// <summary>
    /// block is the upgrade target, whose renderers are hidden while previewed, and ghostBlock is
    /// the preview instance. block is kept after a reset, so later resets enable the same renderers
    /// again.
    /// </summary>
    public struct UpgradePreviewData
    {
        public Block block;
        public Block ghostBlock;
        /// <summary>
        /// Aiming at a different block first restores the old target. Each call then destroys and
        /// re-instantiates the ghost at the target's world pose, so while Update keeps calling
        /// this, a new ghost is made every frame.
        /// </summary>
        public void ShowPreview(Block block, Item_Base upgradeItem)
        {
            if(this.block != block)
            {
                ResetPreview();
            }

            if (block != null && upgradeItem != null)
            {
                Block prefab = upgradeItem.settings_buildable.GetBlockPrefab(block.dpsType);
                // With no prefab for the target's surface, the call returns, leaving the previous
                // target and ghost as they were.
                if (prefab == null)
                    return;

                this.block = block;
                DestroyGhost();

                Block ghostBlock = GameObject.Instantiate(prefab, block.transform.position, block.transform.rotation, lockedBuildPivot);
                this.ghostBlock = ghostBlock;
                ghostBlock.OnStartingPlacement();
                if(ghostBlock.occupyingComponent != null && gameManager != null)
                {
                    ghostBlock.occupyingComponent.SetNewMaterial(gameManager.ghostMaterialGreen);
                }

                SetOriginalBlockRenderState(false);
            }
        }

        public void SetMaterialFromResources(bool hasEnoughResources)
        {
            if (ghostBlock != null && ghostBlock.occupyingComponent != null && gameManager != null)
            {
                ghostBlock.occupyingComponent.SetNewMaterial(hasEnoughResources ? gameManager.ghostMaterialGreen : gameManager.ghostMaterialRed);
            }
        }

        /// <summary>
        /// Destroys the ghost and makes the target visible again. Update calls this often, and it
        /// does no harm when there is no ghost or no target.
        /// </summary>
        public void ResetPreview()
        {
            DestroyGhost();
            SetOriginalBlockRenderState(true);
        }

        private void SetOriginalBlockRenderState(bool state)
        {
            if (block != null && block.occupyingComponent != null && block.occupyingComponent.renderers != null)
            {
                foreach (Renderer item in block.occupyingComponent.renderers)
                {
                    if (item != null)
                    {
                        item.enabled = state;
                    }
                }
            }
        }
        private void DestroyGhost()
        {
            if (ghostBlock != null)
            {
                GameObject.Destroy(ghostBlock.gameObject);
            }
        }
    }
    
    // Rotates selected block
    private void RotateBlock(Block block, float degrees, bool snap = false)
    {
        if (block == null)
        {
            return;
        }

        float newYPos = selectedBuildablePrefab.currentRotationY;
        newYPos += degrees;
        if (snap)
        {
            newYPos = Mathf.RoundToInt(newYPos / block.snapRotateAmount) * block.snapRotateAmount;
        }
        if (newYPos > 360f)
        {
            newYPos -= 360f;
        }
        selectedBuildablePrefab.currentRotationY = newYPos;
        Transform tfm = block.transform;
        tfm.eulerAngles = new Vector3(tfm.eulerAngles.x, newYPos, tfm.eulerAngles.z);
    }

    // Sets the currently selected block position and rotation for building
    private void SetGhostBlockPositionAndRotation()
    {
        if (selectedBlock == null || quadAtCursor == null)
        {
            return;
        }

        if (selectedBlock.snapsToQuads || quadAtCursor.snapToQuadPosition)
        {
            selectedBlock.transform.position = quadAtCursor.transform.position;
        }
        else
        {
            selectedBlock.transform.position = quadHit.point;
            Debug.DrawRay(quadHit.point, quadHit.normal, Color.magenta);
        }

        if (selectedBlock.forceRotationToQuadDirection)
        {
            selectedBlock.transform.rotation = Quaternion.LookRotation(quadAtCursor.transform.forward, quadAtCursor.transform.up);
            // Forced orientation faces the quad, then applies the stored yaw around the block's
            // perpendicular axis.
            selectedBlock.transform.Rotate(GetPerpendicularDirection(selectedBlock), selectedBuildablePrefab.currentRotationY);
        }
        else if (quadAtCursor.snapToQuadRotation)
        {
            AlignBlockPerpendicular(selectedBlock, quadAtCursor.transform.up);
        }
        else
        {
            AlignBlockPerpendicular(selectedBlock, quadHit.normal);
        }

        // Apply pivot offset along the quad's axes

        if (selectedBlock.pivotOffset != Vector3.zero)
        {
            Vector3 pivotOffset = selectedBlock.pivotOffset;

            Vector3 pivotMult = Vector3.one;


            // With flipPivot, each offset axis is flipped when the hit point lies on the negative
            // side of the quad's centre along that axis.
            if (selectedBlock.flipPivot)
            {
                Vector3 rayPointLocal = quadAtCursor.transform.InverseTransformPoint(quadHit.point);

                if (rayPointLocal.z < 0)
                {
                    pivotMult.z *= -1f;
                }

                if (rayPointLocal.x < 0)
                {
                    pivotMult.x *= -1f;
                }

                if (rayPointLocal.y < 0)
                {
                    pivotMult.y *= -1f;
                }
            }
            else
            {
                // Otherwise an axis is negated unless that quad axis equals the hit normal, where
                // Unity's Vector3 equality allows a tiny tolerance. With the hit normal equal to
                // the quad's up, Y keeps its sign while X and Z are negated.
                if (quadAtCursor.transform.forward != quadHit.normal)
                {
                    pivotMult.z *= -1f;
                }

                if (quadAtCursor.transform.right != quadHit.normal)
                {
                    pivotMult.x *= -1f;
                }

                if (quadAtCursor.transform.up != quadHit.normal)
                {
                    pivotMult.y *= -1f;
                }
            }

            Vector3 offset = quadAtCursor.transform.forward * pivotOffset.z * pivotMult.z +
            quadAtCursor.transform.right * pivotOffset.x * pivotMult.x +
            quadAtCursor.transform.up * pivotOffset.y * pivotMult.y;

            selectedBlock.transform.position += offset;
        }
    }

    /// <summary>
    /// Casts along the camera ray for build quads that accept the selected item, nearest hit first.
    /// The first accepted quad wins, except that a later hit within 0.05 units of the same distance
    /// from the builder can replace it if its parent block is closer to the builder. The quadHit
    /// and quadSurface fields are written only here, and a miss clears quadSurface.
    /// </summary>
    private BlockQuad GetQuadAtCursor()
    {
        RaycastHit[] hits = Physics.RaycastAll(playerNetwork.CameraTransform.position, playerNetwork.CameraTransform.forward, Player.UseDistance * 2f, LayerMasks.MASK_BuildQuad).OrderBy(h => h.distance).ToArray();

        if (hits.Length > 0)
        {
            BlockQuadHitInfo quadHitNew = new BlockQuadHitInfo();

            float closestDistance = float.MaxValue;

            foreach (RaycastHit hit in hits)
            {
                if (hit.transform == null)
                {
                    continue;
                }

                // This local variable hides the quadHit field, which is written only once a quad
                // has been chosen.
                BlockQuad quadHit = hit.collider.transform.GetComponent<BlockQuad>();
                if (quadHit != null && quadHit.AcceptsBlock(selectedBuildableItem, hit.normal))
                {
                    // Distance is measured from the builder's own transform, not from the camera.
                    float distance = Vector3.Distance(transform.position, hit.point);

                    const float reducedCheckDistanceBreakPoint = 0.05f;
                    if (closestDistance != float.MaxValue)
                    {
                        if (Mathf.Abs(distance - closestDistance) > reducedCheckDistanceBreakPoint)
                        {
                            continue;
                        }
                    }

                    if (quadHitNew.valid)
                    {
                        if (quadHitNew.quad.ParentBlock != null)
                        {
                            if (quadHit.ParentBlock != null)
                            {
                                float quadHitNewDistance = Vector3.Distance(quadHitNew.quad.ParentBlock.transform.position, transform.position);

                                if (Vector3.Distance(quadHit.ParentBlock.transform.position, transform.position) < quadHitNewDistance)
                                {
                                    quadHitNew.valid = false;
                                }
                            }
                        }
                    }

                    if (!quadHitNew.valid)
                    {
                        quadHitNew.valid = true;
                        closestDistance = distance;

                        quadHitNew.quad = quadHit;
                        quadHitNew.hit = hit;
                    }
                }
            }

            if (quadHitNew.valid)
            {
                quadHit = quadHitNew.hit;
                quadSurface = quadHitNew.quad.GetSurfaceFromNormal(quadHitNew.hit.normal);
                return quadHitNew.quad;
            }
        }

        quadSurface = null;
        return null;
    }

    /// <summary>
    /// Points the chosen axis, or its negative, along the given normal, then writes the stored yaw
    /// into that axis's local Euler angle, or 0 for non-rotating blocks.
    /// </summary>
    private void AlignBlockPerpendicular(Block block, Vector3 normalDirection)
    {
        switch (block.perpendicularAxis)
        {
            case Axis.X:
                block.transform.right = normalDirection;
                break;
            case Axis.Y:
                block.transform.up = normalDirection;
                break;
            case Axis.Z:
                block.transform.forward = normalDirection;
                break;
            case Axis.NX:
                block.transform.right = -normalDirection;
                break;
            case Axis.NY:
                block.transform.up = -normalDirection;
                break;
            case Axis.NZ:
                block.transform.forward = -normalDirection;
                break;
            default:
                break;
        }

        float blockRotation = selectedBuildablePrefab.currentRotationY;
        if (!block.isRotateable)
        {
            blockRotation = 0f;
        }
        Vector3 oldRotation = block.transform.localEulerAngles;
        switch (block.perpendicularAxis)
        {
            case Axis.X:
            case Axis.NX:
                oldRotation.x = blockRotation;
                break;
            case Axis.Y:
            case Axis.NY:
                oldRotation.y = blockRotation;
                break;
            case Axis.Z:
            case Axis.NZ:
                oldRotation.z = blockRotation;
                break;
            default:
                break;
        }
        block.transform.localEulerAngles = oldRotation;
    }

    /// <summary>
    /// Returns the world direction of the block's perpendicular axis, or up when no axis is set.
    /// </summary>
    private Vector3 GetPerpendicularDirection(Block block)
    {
        Transform tfm = block.transform;
        switch (block.perpendicularAxis)
        {
            case Axis.X:
                return tfm.right;
            case Axis.Y:
                return tfm.up;
            case Axis.Z:
                return tfm.forward;
            case Axis.NX:
                return -tfm.right;
            case Axis.NY:
                return -tfm.up;
            case Axis.NZ:
                return -tfm.forward;
            default:
                return tfm.up;
        }
    }

    /// <summary>
    /// Shows the pick hint in slot 3 when the camera ray hits a block. On the pick key, it selects
    /// a non-placeable block's item through the build menu. The whole step is skipped while a
    /// placeable is held.
    /// </summary>
    private void HandleBlockPick()
    {
        if (selectedBlock != null && selectedBlock.buildableItem.settings_buildable.Placeable)
        {
            canvas.displayTextManager.HideDisplayTexts(3);
            return;
        }

        RaycastHit raycastHit = new RaycastHit();
        bool succeedHit = Physics.Raycast(playerNetwork.CameraTransform.position, playerNetwork.CameraTransform.forward,
            out raycastHit, Player.UseDistance * 2f, LayerMasks.MASK_Block);

        if (succeedHit)
        {
            canvas.displayTextManager.ShowText(Helper.GetTerm("Controls/BlockPick"), MyInput.Keybinds["BlockPick"].MainKey, 3);
        }
        else
        {
            canvas.displayTextManager.HideDisplayTexts(3);
        }

        if (succeedHit && MyInput.GetButtonDown("BlockPick"))
        {
            Block block = raycastHit.transform.GetComponentInParent<Block>();
            if (block != null && !block.buildableItem.settings_buildable.Placeable)
            {
                DestroyGhostBlock();
                upgradePreview.ResetPreview();
                buildMenu.SelectBlock(block.buildableItem);
            }
        }
    }

    /// <summary>
    /// Only the host's own player builder sends the snapshot, so the full raft is sent once. The
    /// end message follows the blocks, so receivers set up raft bounds only after every block
    /// exists.
    /// </summary>
    public override void Serialize_Create()
    {
        if (playerNetwork.steamID == network.HostID)
        {
            var msg1 = GetCreateBlocksMessage();
            if (msg1 != null)
                AddMessage(msg1);

            AddMessage(new Message_NetworkBehaviour(Messages.BlockCreator_CreateEndMessage, this));
        }
    }

    /// <summary>
    /// Packs the creation data of every live placed block into one message, or returns null when
    /// placedBlocks is empty according to ContainsItems.
    /// </summary>
    private Message_NetworkBehaviour GetCreateBlocksMessage()
    {
        if (placedBlocks.ContainsItems())
        {
            List<RGD_Block> blocks = new List<RGD_Block>();
            for (int i = 0; i < placedBlocks.Count; i++)
            {
                Block block = placedBlocks[i];

                if (block == null)
                    continue;

                blocks.Add(block.GetBlockCreationData());
            }

            return new Message_BlockCreator_Create(Messages.BlockCreator_Create, this, blocks.ToArray());
        }

        return null;
    }

    /// <summary>
    /// Applies incoming block messages. For place and upgrade, the host returns true only after the
    /// block was created and the message rewritten with its final transform and indices. Non-hosts
    /// return false for those. Remove returns true whenever the block was found, and health updates
    /// always return true.
    /// </summary>
    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        Messages id = msg.Type;
        switch (id)
        {
            case Messages.BlockCreator_Create:
                {
                    Message_BlockCreator_Create empty = msg as Message_BlockCreator_Create;

                    if (empty.rgdBlocks != null)
                    {
                        for (int i = 0; i < empty.rgdBlocks.Length; i++)
                        {
                            RGD_Block block = empty.rgdBlocks[i];
                            if (block == null)
                                continue;

                            // Snapshot blocks are built as replicated, with no cost, effects, slot
                            // use or PlaceBlockCallStack, and then the saved block state is
                            // restored onto each one.
                            var saveData = CreateBlock(ItemManager.GetItemByIndex(block.BlockIndex), block.LocalBlockPosition, block.LocalBlockRotation, block.DPSType, -1, true, block.BlockObjectIndex,
                                block.NetworkedObjectIndex, block.NetworkedBehaviourIndex);

                            block.RestoreBlock(saveData);
                        }
                    }

                    return false;
                }

            case Messages.BlockCreator_CreateEndMessage:
                {
                    RaftBounds bounds = ComponentManager<RaftBounds>.Value;
                    if (bounds != null)
                    {
                        bounds.Initialize();
                    }

                    return false;
                }
            case Messages.BlockCreator_PlaceBlock:
                {
                    Message_BlockCreator_PlaceBlock msgPlace = msg as Message_BlockCreator_PlaceBlock;
                    // The host passes slot -1 so it consumes nothing. A client uses the message's
                    // slot, so when this builder belongs to the local player, CreateBlock takes
                    // the placeable from that slot.
                    Block newBlock = CreateBlock(ItemManager.GetItemByIndex(msgPlace.uniqueBlockIndex),
                        msgPlace.LocalPosition,
                        msgPlace.LocalEuler,
                        msgPlace.dpsType,
                        Raft_Network.IsHost ? -1 : msgPlace.hotSlotIndex,
                        false,
                        msgPlace.blockObjectIndex,
                        msgPlace.networkedObjectIndex,
                        msgPlace.networkedBehaviourIndex);
                
                    if (Raft_Network.IsHost)
                    {
                        // The host rejects a request whose block overlaps, by destroying the block
                        // it just created and returning false.
                        if (newBlock.IsOverlapping() != OverlappType.None)
                        {
                            GameObject.Destroy(newBlock.gameObject);
                            return false;
                        }

                        // Writes the host's final snapped transform and indices back into the
                        // message.
                        msgPlace.LocalPosition = newBlock.transform.localPosition;
                        msgPlace.LocalEuler = newBlock.transform.localEulerAngles;

                        msgPlace.blockObjectIndex = newBlock.ObjectIndex;

                        if(newBlock.networkedBehaviour != null)
                        {
                            msgPlace.networkedObjectIndex = newBlock.networkedBehaviour.ObjectIndex;
                            msgPlace.networkedBehaviourIndex = newBlock.networkedBehaviour.BehaviourIndex;
                        }

                        return true;
                    }

                    return false;
                }
            case Messages.BlockCreator_PlaceBlockDetailPlank:
                {
                    Message_BlockCreator_PlaceBlock_DetailPlank msgPlace = msg as Message_BlockCreator_PlaceBlock_DetailPlank;
                    // Routed through the player's BlockCreator, and unlike the plain place case,
                    // the message's slot index is passed unchanged, even on the host.
                    Block newBlock = playerNetwork.BlockCreator.CreateDetailPlank(ItemManager.GetItemByIndex(msgPlace.uniqueBlockIndex),
                        msgPlace.LocalPosition,
                        msgPlace.LocalEuler,
                        msgPlace.dpsType,
                        msgPlace.hotSlotIndex,
                        false,
                        msgPlace.blockObjectIndex,
                        msgPlace.networkedObjectIndex,
                        msgPlace.networkedBehaviourIndex,
                        msgPlace.length);

                    if (Raft_Network.IsHost)
                    {
                        if (newBlock.IsOverlapping() != OverlappType.None)
                        {
                            GameObject.Destroy(newBlock.gameObject);
                            return false;
                        }

                        msgPlace.LocalPosition = newBlock.transform.localPosition;
                        msgPlace.LocalEuler = newBlock.transform.localEulerAngles;

                        msgPlace.blockObjectIndex = newBlock.ObjectIndex;

                        if (newBlock.networkedBehaviour != null)
                        {
                            msgPlace.networkedObjectIndex = newBlock.networkedBehaviour.ObjectIndex;
                            msgPlace.networkedBehaviourIndex = newBlock.networkedBehaviour.BehaviourIndex;
                        }

                        return true;
                    }

                    return false;
                }
            case Messages.BlockCreator_UpgradeBlock:
                {
                    Message_BlockCreator_UpgradeBlock msgUpgrade = msg as Message_BlockCreator_UpgradeBlock;
                    // Finds the upgrading player from the ID in the message and the old block from
                    // its object index. A null for either makes UpgradeBlock return null.
                    Network_Player playerUpgrading = network.GetPlayerFromID(msgUpgrade.PlayerUpgradingSteamID);

                    var newBlock = UpgradeBlock(ItemManager.GetItemByIndex(msgUpgrade.uniqueBlockIndex), 
                        msgUpgrade.LocalPosition, 
                        msgUpgrade.LocalEuler, msgUpgrade.dpsType,
                        Raft_Network.IsHost ? -1 : msgUpgrade.hotSlotIndex,
                        false, 
                        msgUpgrade.blockObjectIndex,
                        msgUpgrade.networkedObjectIndex,
                        msgUpgrade.networkedBehaviourIndex,
                        GetBlockByObjectIndex(msgUpgrade.removeBlockObjectIndex), 
                        ItemManager.GetItemByIndex(msgUpgrade.upgradeItemIndex), 
                        playerUpgrading);

                    if (Raft_Network.IsHost)
                    {
                        if (newBlock != null)
                        {
                            msgUpgrade.LocalPosition = newBlock.transform.localPosition;
                            msgUpgrade.LocalEuler = newBlock.transform.localEulerAngles;

                            msgUpgrade.blockObjectIndex = newBlock.ObjectIndex;

                            if (newBlock.networkedBehaviour != null)
                            {
                                msgUpgrade.networkedObjectIndex = newBlock.networkedBehaviour.ObjectIndex;
                                msgUpgrade.networkedBehaviourIndex = newBlock.networkedBehaviour.BehaviourIndex;
                            }
                        }

                        return newBlock != null;
                    }

                    return false;
                }

            case Messages.BlockCreator_RemoveBlock:
                {
                    Message_BlockCreator_RemoveBlock msgRemove = msg as Message_BlockCreator_RemoveBlock;

                    // Looks the block up by object index. An unknown index is logged and the
                    // message is rejected.
                    Block removeBlock = placedBlocks.Find(b => b.ObjectIndex == msgRemove.blockObjectIndex);
                    if (removeBlock == null)
                    {
                        UnityEngine.Debug.Log(Messages.BlockCreator_RemoveBlock.ToString() + ", NULL: Could not remove block because no block with index " + msgRemove.blockObjectIndex + " could be found");
                        return false;
                    }

                    if (network == null)
                        network = ComponentManager<Raft_Network>.Value;

                    Network_Player removePlayer = network.GetPlayerFromID(msgRemove.SteamID);

                    // The sender's ID may not match any player, for example 0 when no player was
                    // given. The block is still removed, but no refund is made.
                    RemoveBlock(removeBlock, removePlayer, msgRemove.UpdateBounds);

                    return true;
                }

            case Messages.BlockCreator_UpdateHealth:
                {
                    Message_BlockCreator_UpdateHealth msgHealth = msg as Message_BlockCreator_UpdateHealth;

                    // An unknown index is ignored, but the message still returns true.
                    var blockToUpdate = placedBlocks.Find(b => b.ObjectIndex == msgHealth.blockObjectIndex);

                    if(blockToUpdate != null)
                    {
                        blockToUpdate.MaxHealth = msgHealth.newMaxHealth;
                        blockToUpdate.SetHealth(msgHealth.newHealth);
                    }

                    return true;
                }

            case Messages.BlockCreator_SetReinforced:
                {
                    Message_BlockCreator_SetReinforced msgFortify = msg as Message_BlockCreator_SetReinforced;

                    var blockToFortify = placedBlocks.Find(b => b.ObjectIndex == msgFortify.blockObjectIndex);
                    // Reinforcement runs through the named player's hammer script, and its result
                    // becomes the message's return value.
                    Network_Player player = network.GetPlayerFromID(msgFortify.SteamID);

                    if (blockToFortify != null && player != null)
                    {
                        return player.HammerScript.ReinforceBlock(blockToFortify);
                    }

                    UnityEngine.Debug.LogError("Unable to find block to fortify, or player...!");
                    return false;
                }
        }

        return false;
    }
}
