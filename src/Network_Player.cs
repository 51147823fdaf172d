/*
 * Represents one player in a networked session, either the local player or a remote copy, and
 * routes that player's network messages. OnPlayerCreated must run first. It compares Steam IDs to
 * decide whether the player is local, picks the character settings, and caches child components
 * through InitializeComponents. It then builds the character model and either strips local-only
 * parts (remote copy) or sets up camera, layer and shadows (local player). Network indices come
 * from SetIndexLocalPlayer on the host and from SetIndexRemotePlayer elsewhere. OnDestroy
 * unregisters the same child components from the same managers. Incoming messages are dispatched
 * by type in Deserialize.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Steamworks;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;

public class Network_Player : MonoBehaviour_NetworkTick
{
    /// <summary>
    /// Only OnPlayerCreated sets this. Until then every IsLocalPlayer check treats the instance as
    /// a remote copy.
    /// </summary>
    private bool isLocalPlayer = false;
    public bool IsLocalPlayer { get { return isLocalPlayer; } }
    /// <summary>
    /// The &amp;&amp; short-circuits, so flightCamera is never read for remote copies.
    /// </summary>
    public bool UsingNoclip { get { return IsLocalPlayer && flightCamera.enabled; } }
    /// <summary>
    /// A fixed 0.8 units below the transform origin; for example, a position of y = 10 gives feet
    /// at y = 9.2.
    /// </summary>
    public Vector3 FeetPosition { get { return transform.position + (Vector3.down * 0.8f); } }

    private Raft_Network network;
    public Raft_Network Network {
        get { return network; }
        set { network = value; }
    }

    [HideInInspector]
    public CSteamID steamID;

    [Header("Components")]
    public TextMesh playerNameTextMesh;
    [SerializeField]
    private BillboardObject nameBillboard;
    public Transform playerPivot;
    public Transform leftHandParent;
    public Transform rightHandParent;
    public FlightCamera flightCamera;
    [HideInInspector]
    public RGD_Settings_Character characterSettings;
    [HideInInspector]
    public CanvasHelper canvas;
    public Animator cameraBobAnimator;

    private Sprite smallSteamProfile;

    public Behaviour[] localBehaviours;
    public GameObject[] localObjects;
    public CharacterModelModifications currentModel;

    /// <summary>
    /// Static, so it is shared by all Network_Player instances. Only the local player's
    /// InitializeComponents writes it, so it holds the camera of the last local player created.
    /// </summary>
    private static Transform localPlayerCameraTransform;
    public static Transform LocalPlayerCameraTransform {
        get { return localPlayerCameraTransform; }
        private set { localPlayerCameraTransform = value; }
    }

    /// <summary>
    /// Found through GetComponentInChildren in InitializeComponents. OnPlayerCreated sets it back
    /// to null on remote copies, so only the local player reports a camera.
    /// </summary>
    private Camera camera;
    public Camera Camera {
        get { return camera; }
        private set { camera = value; }
    }

    /// <summary>
    /// Assigned only for the local player in OnPlayerCreated; it stays null on remote copies.
    /// </summary>
    private Camera handCamera;
    public Camera HandCamera {
        get { return handCamera; }
        private set { handCamera = value; }
    }

    private Transform cameraTransform;
    public Transform CameraTransform {
        get { return cameraTransform; }
        private set { cameraTransform = value; }
    }

    /// <summary>
    /// Reads currentModel, which exists only after OnPlayerCreated has instantiated the model, so
    /// calling this earlier throws.
    /// </summary>
    public Transform PlayerHeadBone { get { return currentModel.headBone; } }

    private PersonController controller;
    public PersonController PersonController {
        get { return controller; }
        private set { controller = value; }
    }

    private PlayerAnimator animator;
    public PlayerAnimator Animator {
        get { return animator; }
        private set { animator = value; }
    }

    private PlayerItemManager playerItemManager;
    public PlayerItemManager PlayerItemManager {
        get { return playerItemManager; }
        private set { playerItemManager = value; }
    }

    private BlockCreator blockCreator;
    public BlockCreator BlockCreator {
        get { return blockCreator; }
        private set { blockCreator = value; }
    }

    private ZiplinePlayer ziplinePlayer;
    public ZiplinePlayer ZiplinePlayer {
        get { return ziplinePlayer; }
        private set { ziplinePlayer = value; }
    }

    private PlayerNetworkManager playerNetworkManager;
    public PlayerNetworkManager PlayerNetworkManager {
        get { return playerNetworkManager; }
        private set { playerNetworkManager = value; }
    }

    private Player playerScript;
    public Player PlayerScript {
        get { return playerScript; }
        private set { playerScript = value; }
    }

    private BedComponent bedComponent;
    public BedComponent BedComponent {
        get { return bedComponent; }
        private set { bedComponent = value; }
    }

    private PlayerStats stats;
    public PlayerStats Stats {
        get { return stats; }
        private set { stats = value; }
    }

    private PlantManager plantManager;
    public PlantManager PlantManager {
        get { return plantManager; }
        private set { plantManager = value; }
    }

    private StorageManager storageManager;
    public StorageManager StorageManager {
        get { return storageManager; }
        private set { storageManager = value; }
    }

    private RessurectComponent ressurectComponent;
    public RessurectComponent RessurectComponent {
        get { return ressurectComponent; }
        private set { ressurectComponent = value; }
    }

    private BlueprintComponent blueprintComponent;
    public BlueprintComponent BlueprintComponent {
        get { return blueprintComponent; }
        private set { blueprintComponent = value; }
    }

    private CarryingComponent carryingComponent;
    public CarryingComponent CarryingComponent {
        get { return carryingComponent; }
        private set { carryingComponent = value; }
    }

    /// <summary>
    /// This setter is public, unlike the others. InitializeComponents fills it from the global
    /// ComponentManager value, so every player instance holds the same inventory reference.
    /// </summary>
    private PlayerInventory inventory;
    public PlayerInventory Inventory {
        get { return inventory; }
        set { inventory = value; }
    }

    private Pickup pickupScript;
    public Pickup PickupScript {
        get { return pickupScript; }
        private set { pickupScript = value; }
    }

    private Axe axeScript;
    public Axe AxeScript {
        get { return axeScript; }
        private set { axeScript = value; }
    }

    private Hammer hammerScript;
    public Hammer HammerScript {
        get { return hammerScript; }
        private set { hammerScript = value; }
    }

    private Paddle paddleScript;
    public Paddle PaddleScript {
        get { return paddleScript; }
        private set { paddleScript = value; }
    }

    private SharkBaitThrower sharkBaitThrower;
    public SharkBaitThrower SharkBaitThrower {
        get { return sharkBaitThrower; }
        private set { sharkBaitThrower = value; }
    }

    private PaintBrush paintBrush;
    public PaintBrush PaintBrush {
        get { return paintBrush; }
        private set { paintBrush = value; }
    }

    private PlayerEquipment playerEquipment;
    public PlayerEquipment PlayerEquipment {
        get { return playerEquipment; }
        private set { playerEquipment = value; }
    }

    private ThrowableComponent_Bow bow;
    public ThrowableComponent_Bow Bow {
        get { return bow; }
        private set { bow = value; }
    }

    private Shovel shovel;
    public Shovel ShovelScript {
        get { return shovel; }
        private set { shovel = value; }
    }

    private Firework_Hand fireworkHand;
    public Firework_Hand FireworkHand {
        get { return fireworkHand; }
        private set { fireworkHand = value; }
    }

    private NoteBookUI noteBookUI;
    public NoteBookUI NoteBookUI {
        get { return noteBookUI; }
        private set { noteBookUI = value; }
    }

    private MovementDeltaTracker movementDeltaTracker;
    public MovementDeltaTracker MovementDeltaTracker {
        get { return movementDeltaTracker; }
        private set { movementDeltaTracker = value; }
    }

    private Unstuck_Tracker unstuckTracker;
    public Unstuck_Tracker UnstuckTracker {
        get { return unstuckTracker; }
        private set { unstuckTracker = value; }
    }

    private HazmatSuit hazmatSuit;
    public HazmatSuit HazmatSuit {
        get { return hazmatSuit; }
        private set { hazmatSuit = value; }
    }

    private FishingBaitHandler fishingBaitHandler;
    public FishingBaitHandler FishingBaitHandler {
        get { return fishingBaitHandler; }
        private set { fishingBaitHandler = value; }
    }

    private PlayerBuffManager buffManager;
    public PlayerBuffManager BuffManager {
        get { return buffManager; }
        private set { buffManager = value; }
    }

    public SO_CameraShaker shakerAsset;

    /// <summary>
    /// Caches references to this player's components. The true argument makes the searches include
    /// inactive children. isLocalPlayer must already be set, because the final block registers
    /// global references only for the local player. A child Camera must exist, or reading
    /// Camera.transform throws.
    /// </summary>
    void InitializeComponents()
    {
        Camera = GetComponentInChildren<Camera>(true);
        CameraTransform = Camera.transform;
        PersonController = GetComponent<PersonController>();
        Animator = GetComponentInChildren<PlayerAnimator>(true);
        PlayerItemManager = GetComponentInChildren<PlayerItemManager>(true);
        BlockCreator = GetComponentInChildren<BlockCreator>(true);
        PlayerNetworkManager = GetComponentInChildren<PlayerNetworkManager>(true);
        BedComponent = GetComponentInChildren<BedComponent>(true);
        StorageManager = GetComponentInChildren<StorageManager>(true);
        PlantManager = GetComponentInChildren<PlantManager>(true);
        RessurectComponent = GetComponentInChildren<RessurectComponent>(true);
        BlueprintComponent = GetComponentInChildren<BlueprintComponent>(true);
        CarryingComponent = GetComponentInChildren<CarryingComponent>(true);
        AxeScript = GetComponentInChildren<Axe>(true);
        HammerScript = GetComponentInChildren<Hammer>(true);
        PaddleScript = GetComponentInChildren<Paddle>(true);
        SharkBaitThrower = GetComponentInChildren<SharkBaitThrower>(true);
        PaintBrush = GetComponentInChildren<PaintBrush>(true);
        PlayerEquipment = GetComponentInChildren<PlayerEquipment>(true);
        ZiplinePlayer = GetComponentInChildren<ZiplinePlayer>(true);
        Bow = GetComponentInChildren<ThrowableComponent_Bow>(true);
        FireworkHand = GetComponentInChildren<Firework_Hand>(true);
        // Writes the backing field directly; the result is the same as going through the
        // HazmatSuit property.
        hazmatSuit = GetComponentInChildren<HazmatSuit>(true);
        BuffManager = GetComponentInChildren<PlayerBuffManager>(true);

        PlayerScript = GetComponent<Player>();
        Stats = GetComponent<PlayerStats>();
        PickupScript = GetComponent<Pickup>();
        // A global lookup, not a search of this player's hierarchy.
        Inventory = ComponentManager<PlayerInventory>.Value;
        // Taken from the camera's GameObject. This overwrites any FlightCamera assigned to the
        // public field in the inspector.
        flightCamera = Camera.GetComponent<FlightCamera>();
        // Has no true argument, so an inactive NoteBookUI is not found and the field stays null.
        noteBookUI = GetComponentInChildren<NoteBookUI>();
        movementDeltaTracker = GetComponent<MovementDeltaTracker>();
        unstuckTracker = GetComponent<Unstuck_Tracker>();
        fishingBaitHandler = GetComponentInChildren<FishingBaitHandler>(true);

        if (IsLocalPlayer) //If is local player, then the local player references to this network player object
        {
            // Other systems reach the local player through these ComponentManager values. Remote
            // copies never overwrite them.
            ComponentManager<Player>.Value = GetComponent<Player>();
            ComponentManager<Network_Player>.Value = this;
            // Unlike the PlayerEquipment property lookup above, this search skips inactive
            // children.
            ComponentManager<PlayerEquipment>.Value = GetComponentInChildren<PlayerEquipment>();
            LocalPlayerCameraTransform = this.CameraTransform;
        }
    }

    /// <summary>
    /// Subscribes to world shifts. OnDestroy removes the handler, so a destroyed player gets no
    /// more callbacks.
    /// </summary>
    private void Start()
    {
        WorldShiftManager.OnWorldShift += OnWorldShift;

        // Set here rather than in InitializeComponents, so it is null until Start runs.
        canvas = ComponentManager<CanvasHelper>.Value;
    }

    private void Update()
    {
        // Only the local player drives its own network tick. Remote copies change only through
        // messages handled in Deserialize.
        if (IsLocalPlayer)
        {
            UpdateNetworkTick();

            // Ctrl+L learns every recipe, but only when cheats are allowed for the local player.
            if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.L))
            {
                if (!Cheat.AllowCheatsForLocalPlayer())
                    return;
                ComponentManager<Inventory_ResearchTable>.Value.LearnAllRecipesInstantly();
            }
        }
    }

    /// <summary>
    /// Undoes the registrations made in SetIndexLocalPlayer and SetIndexRemotePlayer, so the
    /// managers keep no entries for destroyed components. The child search includes inactive
    /// objects, matching the searches used when registering.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        WorldShiftManager.OnWorldShift -= OnWorldShift;

        NetworkUpdateManager.RemoveBehaviour(this);
        MonoBehaviour_ID_Network[] networkIDs = GetComponentsInChildren<MonoBehaviour_ID_Network>(true);

        //Clean up all networkIDs and NetworkUpdateManagers
        for (int i = 0; i < networkIDs.Length; i++) {
            MonoBehaviour_ID_Network networkID = networkIDs[i];
            // Mirrors the split used when registering: network behaviours are tracked by
            // NetworkUpdateManager, and other ID components by NetworkIDManager.
            if (networkID is MonoBehaviour_Network) {
                NetworkUpdateManager.RemoveBehaviour(networkID as MonoBehaviour_Network);
            } else {
                NetworkIDManager.RemoveNetworkID(networkID);
            }
        }
    }

    /// <summary>
    /// Entry point that must run before the rest of this class is used. The order of its steps
    /// matters: local/remote status, settings, component cache, model, hands, camera, then the
    /// local or remote setup, and finally indices.
    /// </summary>
    public void OnPlayerCreated(Raft_Network network, CSteamID steamID, RGD_Settings_Character characterSettings)
    {
        // The player counts as local when its Steam ID equals the network's local Steam ID.
        this.isLocalPlayer = steamID == network.LocalSteamID;
        this.network = network;
        this.steamID = steamID;

        if (IsLocalPlayer)
        {
            // The local player takes its settings from the saved Settings and ignores the
            // argument; remote copies use the settings passed in.
            this.characterSettings = (RGD_Settings_Character) ComponentManager<Settings>.Value.Current.character;
        }
        else
        {
            this.characterSettings = characterSettings;
        }

        // Runs after isLocalPlayer is set, because InitializeComponents registers global
        // references only for the local player.
        InitializeComponents();

        //Set player name
        playerNameTextMesh.text = transform.name = characterSettings.Name;

        //Parent player to the lockedPivot
        transform.SetParent(GameManager.Singleton.lockedPivot);

        // Falls back to model 0 when the index is out of range; with 3 characters, for example, an
        // index of 5 or of -1 becomes 0.
        int modelIndex = characterSettings.ModelIndex;

        //Check if index is in range
        if (characterSettings.ModelIndex < 0 || characterSettings.ModelIndex >= CharacterManager.SO_Characters.Count)
        {
            modelIndex = 0;
        }

        //Initialize character
        currentModel = Object.Instantiate(CharacterManager.SO_Characters[modelIndex].modelPrefab, Animator.transform);
        // Puts the model at zero local position and rotation under the Animator's transform.
        currentModel.transform.localPosition = currentModel.transform.localEulerAngles = Vector3.zero;

        // Runs once the model exists. For the local player, ApplyOutfit also writes the outfit
        // back to the saved settings unless the game was quick-started.
        ApplyOutfit(characterSettings.OutfitIndex);

        //Setup hand parents
        leftHandParent.SetParent(currentModel.leftHandItemHolder);
        // Each hand parent is re-parented under the model's item holder, reset to zero offset and
        // activated, so held items follow the model's hands.
        leftHandParent.localPosition = leftHandParent.localEulerAngles = Vector3.zero;
        leftHandParent.gameObject.SetActive(true);
        rightHandParent.SetParent(currentModel.rightHandItemHolder);
        rightHandParent.localPosition = rightHandParent.localEulerAngles = Vector3.zero;
        rightHandParent.gameObject.SetActive(true);

        // The loop visits every collider, but only the local player's entity colliders are
        // destroyed; remote copies keep theirs.
        for (int i = 0; i < currentModel.entityColliders.Length; i++)
        {
            if (IsLocalPlayer)
                Destroy(currentModel.entityColliders[i].gameObject);
        }

        // Parenting the camera under the model's camera holder makes it move with that holder.
        CameraTransform.SetParent(currentModel.cameraHolder);
        CameraTransform.localPosition = CameraTransform.localEulerAngles = Vector3.zero;

        // Rebind makes the Animator re-bind to the hierarchy that now contains the newly
        // instantiated model.
        Animator.anim.Rebind();

        //if residing instance is only a copy
        if (!IsLocalPlayer) {

            //Remove behaviours
            for (int i = 0; i < localBehaviours.Length; i++) {
                // Entries are null-checked because inspector arrays may hold unassigned slots.
                if (localBehaviours[i] != null)
                    Destroy(localBehaviours[i]);
            }

            //Remove gameobjects
            for (int i = 0; i < localObjects.Length; i++) {
                GameObject localObject = localObjects[i];
                if (localObject != null)
                    Destroy(localObject);
            }

            // Only the Camera reference is cleared. CameraTransform stays valid, and its tag is
            // removed so tag-based searches cannot find a remote player's camera.
            Camera = null;
            CameraTransform.tag = "Untagged";

            //Activate controller
            PersonController.enabled = true;
            PersonController.IsMovementFree = true;

            // The delay gives the local player time to exist. If it is still missing afterwards, a
            // warning is logged and no target is set.
            StartCoroutine(SetBillboardTarget(0.5f));
            SetNameTagVisibility(GeneralSettingsBox.ShowNameTag);
        }
        else {
            // The local controller is enabled only after every landmark has loaded, plus 0.5
            // seconds.
            StartCoroutine(ActivateController(0.5f));

            //Configure layering system
            gameObject.layer = LayerMask.NameToLayer("LocalPlayer");

            // Makes this player's shaker the global camera shaker instance.
            EZCameraShake.CameraShaker.Instance = GetComponentInChildren<EZCameraShake.CameraShaker>(true);

            // Finds the child by the exact name "HandCamera"; if no such child exists,
            // GetComponent is called on null and throws.
            HandCamera = CameraTransform.Find("HandCamera").GetComponent<Camera>();

            
            // The local player's name tag is destroyed outright. SetNameTagVisibility returns
            // early for the local player and also checks for this missing parent.
            Destroy(playerNameTextMesh.transform.parent.gameObject);

            //Change shadow rendering of local player
            List<Renderer> renderers = new List<Renderer>();
            renderers.AddRange(rightHandParent.GetComponentsInChildren<MeshRenderer>(true));
            renderers.AddRange(rightHandParent.GetComponentsInChildren<SkinnedMeshRenderer>(true));
            renderers.AddRange(leftHandParent.GetComponentsInChildren<MeshRenderer>(true));
            renderers.AddRange(leftHandParent.GetComponentsInChildren<SkinnedMeshRenderer>(true));
            renderers.AddRange(currentModel.hatParent.GetComponentsInChildren<MeshRenderer>(true));
            renderers.AddRange(currentModel.hatParent.GetComponentsInChildren<SkinnedMeshRenderer>(true));

            //Change shadow rendering for renderers in hands
            for (int i = 0; i < renderers.Count; i++) {
                renderers[i].shadowCastingMode = ShadowCastingMode.Off;
            }
        }

        //Handles object index for all behaviours of this player
        if (Raft_Network.IsHost)
            SetIndexLocalPlayer();

        SetSmallSteamProfile();

        // Assumes a PlayerFOVManager sits on this GameObject; without one this line throws.
        GetComponent<PlayerFOVManager>().Initialize();
    }

    public void SetSmallSteamProfile()
    {
        // The avatar is fetched once and cached. GetSmallSteamProfile returns null until this has
        // run.
        smallSteamProfile = Helper.GetSmallSteamAvatarFromID(steamID);
    }

    public Sprite GetSmallSteamProfile()
    {
        return smallSteamProfile;
    }

    /// <summary>
    /// Host-side numbering. This component is moved to the front of the list so the player itself
    /// takes the first unique object index; for example, if the generator yields 100, 101 and 102,
    /// the player gets 100 and its children get 101 and 102 in hierarchy order.
    /// </summary>
    public void SetIndexLocalPlayer()
    {
        //Get components from list of MonoBehaviour_ID_Networks
        List<MonoBehaviour_ID_Network> networkIDs = GetComponentsInChildren<MonoBehaviour_ID_Network>(true).ToList();

        //Remove this component from list and add this as the first element
        networkIDs.Remove(this);
        networkIDs.Insert(0, this);

        //Handles object index for all behaviours of this player
        foreach (MonoBehaviour_ID_Network networkID in networkIDs) {
            // Names each object after its component type and the player, such as "Axe,
            // PlayerName".
            networkID.transform.name = networkID.GetType() + ", " + characterSettings.Name;
            networkID.ObjectIndex = SaveAndLoad.GetUniqueObjectIndex();

            // Network behaviours also draw a behaviour index and are registered with
            // NetworkUpdateManager. Other ID components are registered with NetworkIDManager only.
            if (networkID is MonoBehaviour_Network) {
                (networkID as MonoBehaviour_Network).BehaviourIndex = NetworkUpdateManager.GetUniqueBehaviourIndex();
                NetworkUpdateManager.AddBehaviour(networkID as MonoBehaviour_Network);
            } else {
                NetworkIDManager.AddNetworkID(networkID);
            }
        }

        // Stats shares the player's own object index instead of keeping its own.
        Stats.ObjectIndex = ObjectIndex;
    }

    /// <summary>
    /// Will set the override indexing for this network persons message indexing
    /// </summary>
    public void SetIndexRemotePlayer(uint objectIndex, uint behaviourIndex)
    {
        ObjectIndex = objectIndex;
        BehaviourIndex = behaviourIndex;
        NetworkUpdateManager.AddBehaviour(this);

        MonoBehaviour_ID_Network[] networkIDArray = GetComponentsInChildren<MonoBehaviour_ID_Network>(true);

        uint objectCount = objectIndex + 1;
        uint behaviourCount = behaviourIndex + 1;

        foreach (MonoBehaviour_ID_Network networkID in networkIDArray) {
            networkID.transform.name = networkID.GetType() + ", " + characterSettings.Name;

            // The player itself was already given the base indices above, so it is skipped in the
            // loop.
            if (networkID != this) {
                networkID.ObjectIndex = objectCount++;

                if (networkID is MonoBehaviour_Network) {
                    MonoBehaviour_Network networkBehaviour = networkID as MonoBehaviour_Network;

                    (networkID as MonoBehaviour_Network).BehaviourIndex = behaviourCount++;
                    NetworkUpdateManager.AddBehaviour(networkBehaviour);
                } else {
                    NetworkIDManager.AddNetworkID(networkID);
                }
            }
        }

        // As on the host, Stats shares the player's object index.
        stats.ObjectIndex = ObjectIndex;
    }

    /// <summary>
    /// Sends only to the host, whichever player this instance represents.
    /// </summary>
    public void SendP2P(Message message, EP2PSend sendType, NetworkChannel channel)
    {
        Network.SendP2P(Network.HostID, message, sendType, channel);
    }

    public void SetToValidSpawnPoint()
    {
        if (IsLocalPlayer) {
            // Only the local player schedules the check, 3 seconds later. Invoke finds the method
            // by its string name, so renaming SetToValidSpawnPointLate breaks this call.
            Invoke("SetToValidSpawnPointLate", 3);
        }
    }

    private void SetToValidSpawnPointLate()
    {
        // Acts only in water. It is skipped inside any region; otherwise the player is teleported
        // when more than 100 units from the buoyancy pivot. A distance of 150 teleports, while 80
        // leaves the player where they are.
        if (PersonController.controllerType == ControllerType.Water) {
            List<Region> list = RegionManager.GetRegionsFromPosition(transform.position);
            if (list != null && list.Count > 0) {
                Debug.Log("Teleporting player to Raft was canceled because player was within a region");
                return;
            }

            float distance = Vector3.Distance(transform.position, GameManager.Singleton.buoyancyPivot.position);
            if (distance > 100) {
                Debug.Log("Teleporting player to Raft since distance is greater then 100. Distance = " + distance);
                SetToWalkableBlockPosition();
            }
        }
    }

    /// <summary>
    /// Switches to the ground controller, then moves the player 2 units along the up axis of the
    /// first walkable block in placed-block order. If no block is walkable the position is
    /// unchanged, but MakeUnStuck still runs.
    /// </summary>
    public void SetToWalkableBlockPosition()
    {
        if (PersonController.controllerType != ControllerType.Ground) {
            PersonController.SwitchControllerType(ControllerType.Ground);
        }

        List<Block> blockList = BlockCreator.GetPlacedBlocks();
        for (int i = 0; i < blockList.Count; i++) {
            if (blockList[i].IsWalkable()) {
                transform.position = blockList[i].transform.position + (blockList[i].transform.up * 2);
                break;
            }
        }
        
        PlayerScript.MakeUnStuck();
    }

    public void SetNameTagVisibility(bool visible)
    {
        // The local player's name tag was destroyed in OnPlayerCreated, so only remote copies can
        // toggle theirs.
        if(IsLocalPlayer)
        {
            return;
        }
        
        if(playerNameTextMesh == null || playerNameTextMesh.transform.parent == null)
        {
            return;
        }
        
        playerNameTextMesh.transform.parent.gameObject.SetActive(visible);
    }

    /// <summary>
    /// When true, the hat moves under the camera. When false, it returns to the head bone with zero
    /// local position and rotation.
    /// </summary>
    public void SetHatParentToCamera(bool value)
    {
        if(currentModel == null || currentModel.hatParent == null)
        {
            return;
        }
        
        if (value) {
            currentModel.hatParent.SetParentSafe(CameraTransform);
            // InverseTransformPoint turns the head bone's world position into camera space, so the
            // hat keeps the spot the head had at the moment of the switch.
            currentModel.hatParent.localPosition = CameraTransform.InverseTransformPoint(currentModel.headBone.position);
            currentModel.hatParent.localEulerAngles = new Vector3(0f, 0f, -90f);
        } else {
            currentModel.hatParent.SetParentSafe(currentModel.headBone.transform);
            currentModel.hatParent.localEulerAngles = currentModel.hatParent.localPosition = Vector3.zero;
        }
    }

    public void HandleInitialAnimationValues(Message_Player_Create msg)
    {
        //Delay this logic so all components are initialized properly
        CoroutineManager.Singleton.AddCoroutine(HandleInitialAnimationDelayed(msg, 2f));
    }

    private IEnumerator HandleInitialAnimationDelayed(Message_Player_Create msg, float delay)
    {
        yield return new WaitForSeconds(delay);
        // Checked after the wait, because the message can be null and the Animator can be gone by
        // then.
        if(msg == null) { yield break; }
        
        //Apply latest known 
        if(Animator == null || Animator.anim == null) { yield break; }
        // Only the instrument flag is applied, choosing between UsingInstrument_3 and None_0.
        Animator.SetAnimation(msg.Anim_UsingInstrument ? PlayerFullBodyAnimation.UsingInstrument_3 : PlayerFullBodyAnimation.None_0);
    }

    /// <summary>
    /// Returns false when there is no model or the model rejects the index. Only the local player
    /// persists the outfit, and only outside quick-start games when Settings exists. The method
    /// still returns true when nothing was saved.
    /// </summary>
    public bool ApplyOutfit(int outfitIndex) {

        if (currentModel != null) {
            bool value = currentModel.ApplyOutfit(outfitIndex);

            if (value) {
                if (IsLocalPlayer) {
                    if (!GameManager.QuickStartGame) {
                        Settings settings = ComponentManager<Settings>.Value;

                        if (settings != null) {
                            characterSettings.OutfitIndex = outfitIndex;
                            settings.Save(settings.Current);
                        }
                    }
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Players parented to the raft are skipped. Others are moved back by the shift; for example, a
    /// position of (1200, 5, 0) with a shift of (1000, 0, 0) becomes (200, 5, 0).
    /// </summary>
    private void OnWorldShift(Vector3 shift)
    {
        if (PersonController.HasRaftAsParent == false) {
            transform.position -= shift;

            if (!IsLocalPlayer) {
                // Remote copies also store the shifted position as their network position, so it
                // matches the new coordinates.
                PersonController.SetNetworkPosition(transform.position);
            }
        }
    }

    private IEnumerator ActivateController(float timeDelay)
    {
        // Polls once per frame until every landmark has loaded, then waits the extra delay.
        while (!Raft_Network.IsAllLandmarksLoaded) {
            yield return null;
        }

        yield return new WaitForSeconds(timeDelay);

        PersonController.IsMovementFree = true;
        PersonController.enabled = true;
    }

    private IEnumerator SetBillboardTarget(float timeDelay)
    {
        yield return new WaitForSeconds(timeDelay);

        Network_Player localPlayer = network.GetLocalPlayer();
        if (localPlayer == null) {
            Debug.LogWarning("Could not set billboard target because local player was not found", gameObject);
            yield break;
        }

        // Looks up the local player a second time after the null check, then targets its camera
        // transform.
        nameBillboard.SetTarget(Network.GetLocalPlayer().CameraTransform);
    }

    public PickupItem GetMineableItemAtCursor()
    {
        RaycastHit hit;
        // Casts at 1.25 times the use distance, against the item layer only. It returns a
        // PickupItem only when the hit object is tagged "PickupHook", and null otherwise.
        if (Helper.HitAtCursor(out hit, Player.UseDistance * 1.25f, LayerMasks.MASK_Item)) {
            if (hit.transform.tag == "PickupHook") {
                return hit.transform.GetComponent<PickupItem>();
            }
        }
        return null;
    }

    public override void Serialize_Create()
    {
        // The creation payload is the player message followed by the equipment message.
        AddMessage(new Message_Player_Create(Messages.CreatePlayer, this));
        AddMessage(new Message_Equipment_Create(Messages.Equipment_Create, this, PlayerEquipment));
    }

    public override void Serialize_Update()
    {
        AddMessage(new Message_Player_Update(Messages.Update, this, this));
    }

    /// <summary>
    /// Handles one message by its type. Going by the comment on the Update case, returning false
    /// suppresses the automatic rebroadcast. Cases that break fall through to the final return
    /// false.
    /// </summary>
    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        switch (msg.Type)
        {
            case Messages.Update:
                Message_Player_Update updateMSG = msg as Message_Player_Update;

                // While this player is carried, incoming position and animation updates are
                // ignored.
                if (!RessurectComponent.BeingCarried)
                {
                    PersonController.SetNetworkProperties(updateMSG);
                    Animator.SetNetworkProperties(updateMSG);
                }

                //New code, update others
                if (Raft_Network.IsHost) {
                    // The host forwards the update to everyone except its sender, unreliably, on
                    // the game channel.
                    network.RPCExclude(updateMSG, Target.Other, remoteID, EP2PSend.k_EP2PSendUnreliable, NetworkChannel.Channel_Game);
                }
                return false; //Cancel out automatic rebroadcast
            case Messages.Respawn_Complete:
                PlayerScript.OnRespawnComplete();
                return true;
            case Messages.Respawn_Start:
                //Stop carrying player
                if (RessurectComponent.BeingCarried) {
                    RessurectComponent.CarriedByPlayer.RessurectComponent.StopCarryingPlayer(false);
                }

                PlayerScript.StartRespawn(BedManager.FindClosestBedToPlayer(this), true, true);
                return true;
            case Messages.Bed_Enter:
                Message_Bed_Enter enterMessage = msg as Message_Bed_Enter;
                return BedComponent.Sleep(BedManager.GetBedFromIndex(enterMessage.bedObjectIndex));
            case Messages.Bed_Exit:
                return BedComponent.StopSleep();
            case Messages.PlayerKilled:
                PlayerScript.Kill(false);
                return true;
            case Messages.RessurectComponent_StartCarry:
                Message_NetworkBehaviour_SteamID steamIDMessage = msg as Message_NetworkBehaviour_SteamID;

                Network_Player player = network.GetPlayerFromID(steamIDMessage.SteamID);
                if (player != null) {
                    // Clients accept the carry without checks; the host first asks CanCarryPlayer.
                    // An unknown Steam ID falls to break and returns false.
                    if (!Raft_Network.IsHost || (Raft_Network.IsHost && RessurectComponent.CanCarryPlayer(player))) {
                        return RessurectComponent.StartCarryingPlayer(player);
                    }
                }
                break;
            case Messages.RessurectComponent_StopCarry:
                RessurectComponent.StopCarryingPlayer(true);
                return true;
            case Messages.RessurectComponent_PlaceInBed:
                Message_Bed_Enter placeInBedMsg = msg as Message_Bed_Enter;
                return RessurectComponent.PlaceInBed(BedManager.GetBedFromIndex(placeInBedMsg.bedObjectIndex));
            case Messages.PaintBlock:
                {
                    Message_PaintBlock msgPaint = msg as Message_PaintBlock;
                    // Finds the block by object index with a linear search of placed blocks; if
                    // none matches, the case breaks and returns false. The last argument is true
                    // on clients and false on the host.
                    Block block = BlockCreator.GetPlacedBlocks().Find(b => b.ObjectIndex == msgPaint.boi);
                    if (block != null) {
                        return PaintBrush.PaintBlock(block, msgPaint.LocalLockedPivotPosition, ColorPicker.GetColorFromUniqueIndex(msgPaint.ci), ColorPicker.GetColorFromUniqueIndex(msgPaint.pci), msgPaint.ps, msgPaint.pi, Raft_Network.IsHost ? false : true);
                    }
                    break;
                }
            case Messages.Consume:
                Item_Base foodItem = ItemManager.GetItemByIndex(((Message_Consume)msg).edibleItemIndex);
                Stats.Consume(foodItem);
                return true;
            case Messages.AxeHit:
                Message_AxeHit msgAxeHit = msg as Message_AxeHit;
                AxeScript.PlayEffect(transform.parent, msgAxeHit.HitPoint, msgAxeHit.HitNormal);
                // A negative tree index means only the effect is played and the method returns
                // true. Otherwise the harvest returns false when the tree is not found. The local
                // player's inventory receives the harvest; remote copies pass null.
                if (msgAxeHit.treeObjectIndex >= 0) {
                    PickupItem_Networked treePickup = NetworkIDManager.GetNetworkIDFromObjectIndex<PickupItem_Networked>((uint)msgAxeHit.treeObjectIndex);
                    if (treePickup != null) {
                        HarvestableTree tree = treePickup.GetComponent<HarvestableTree>();
                        if (tree != null) {
                            return tree.Harvest(IsLocalPlayer ? Inventory : null);
                        }
                    }
                    return false;
                }
                return true;
            case Messages.Axe_RemoveBlock:
                Message_BlockCreator_RemoveBlock msgAxeRemove = msg as Message_BlockCreator_RemoveBlock;
                Block blockRemove = BlockCreator.GetPlacedBlocks().Find(b => b.ObjectIndex == msgAxeRemove.blockObjectIndex);
                return blockRemove != null && AxeScript.DestroyBlock(blockRemove, msgAxeRemove.UpdateBounds);
            case Messages.Shark_Bait:
                Message_SharkBait msgSharkBait = msg as Message_SharkBait;

                // The host assigns the bait a fresh object index and writes it into the message.
                // Clients adopt the index carried in the message. Either way the bait is then
                // added to the placed blocks.
                if (Raft_Network.IsHost) {
                    sharkBaitThrower.currentSharkBait.ObjectIndex = SaveAndLoad.GetUniqueObjectIndex();
                    msgSharkBait.sharkBaitObjectIndex = sharkBaitThrower.currentSharkBait.ObjectIndex;
                } else {
                    sharkBaitThrower.currentSharkBait.ObjectIndex = msgSharkBait.sharkBaitObjectIndex;
                }

                BlockCreator.GetPlacedBlocks().Add(SharkBaitThrower.currentSharkBait);
                return true;
            case Messages.Throw:
            case Messages.ThrowableUpdate:
                // Both throw message types go to the Hook found among the children, including
                // inactive ones.
                return GetComponentInChildren<Hook>(true).Deserialize(msg);
            case Messages.Paddle:
                Message_Paddle msgPaddle = msg as Message_Paddle;
                PaddleScript.PaddlePaddle(msgPaddle.Position, msgPaddle.Direction, msgPaddle.paddleForce);
                return true;
            case Messages.Equipment_Create:
                PlayerEquipment.HandleCreateMessage(msg as Message_Equipment_Create);
                // The message is applied, but break makes the method return false.
                break;
            case Messages.Equipment_Equip:
                Message_Equipment equipMSg = msg as Message_Equipment;

                Network_Player networkPlayer = Network.GetPlayerFromID(equipMSg.SteamID);
                // Messages whose Steam ID is the local player's own are skipped and return false.
                if (networkPlayer != null && !networkPlayer.IsLocalPlayer)
                    return PlayerEquipment.EquipItemNetwork(equipMSg.equipmentIndex);
                else
                    return false;
            case Messages.Equipment_UnEquip:
                Message_Equipment unEquipMSg = msg as Message_Equipment;

                Network_Player networkPlayer2 = Network.GetPlayerFromID(unEquipMSg.SteamID);
                if (networkPlayer2 != null && !networkPlayer2.IsLocalPlayer)
                    return PlayerEquipment.UnEquipItemNetwork(unEquipMSg.equipmentIndex);
                else
                    return false;
            case Messages.Blueprint_Switch:
                Message_Item msgSwitch = (Message_Item)msg;
                blueprintComponent.SetBlueprint(msgSwitch);
                return true;
            case Messages.Shovel_Use:
                return ShovelScript.ChannelItem();
            case Messages.ResearchBlueprint:
                Message_ResearchTable_ResearchOrLearn msgResearch = (Message_ResearchTable_ResearchOrLearn)msg;
                Inventory_ResearchTable researchTable = ComponentManager<Inventory_ResearchTable>.Value;
                if (researchTable != null)
                    return researchTable.ResearchBlueprint(ItemManager.GetItemByIndex(msgResearch.itemIndex)) && Raft_Network.IsHost;
                break;
            case Messages.ResearchTable_Learn:
                Message_ResearchTable_ResearchOrLearn learnRecipeMSG = (Message_ResearchTable_ResearchOrLearn)msg;
                Item_Base itemLearn = ItemManager.GetItemByIndex((int)learnRecipeMSG.itemIndex);

                if (itemLearn != null) {
                    Inventory_ResearchTable researchTableComp = ComponentManager<Inventory_ResearchTable>.Value;
                    return researchTableComp.LearnItem(itemLearn, learnRecipeMSG.SteamID);
                }
                return false;
            case Messages.ZiplineAttach:
                // Only remote copies apply the attach. A missing mesh path, or one that resolves
                // to no connection, attaches with a null path.
                if (!isLocalPlayer) {
                    Message_Zipline_Attach attach = msg as Message_Zipline_Attach;

                    if (attach.rgdMeshPath == null) {
                        ZiplinePlayer.AttachToZipline(null, attach.modelIndex);
                    } else {
                        MeshPathConnection pathConnection = attach.rgdMeshPath.GetMeshPathConnection();
                        ZiplinePlayer.AttachToZipline(pathConnection == null ? null : pathConnection.path as MeshPath_Zipline, attach.modelIndex);
                    }
                }
                return true;
            case Messages.ZiplineDetach:
                if (!isLocalPlayer) {
                    ZiplinePlayer.DetachFromCurrentZiplineClient();
                }
                return true;
            case Messages.FireworkHand_Launch:
                Message_Firework_Launch firework_Launch = msg as Message_Firework_Launch;

                FireworkHand.LaunchFirework(firework_Launch);
                // The launch runs everywhere, but only the host returns true.
                return Raft_Network.IsHost;
            case Messages.HazmatSuit:
                Message_HazmatSuit hazMSG = msg as Message_HazmatSuit;

                if (hazMSG.equiped) {
                    hazmatSuit.Equip(hazMSG.duration);
                } else {
                    HazmatSuit.UnEquip(true);
                }
                return true;
            case Messages.Character_ChangeOutfit:
                Message_NetworkBehaviour_Int outfitMSG = msg as Message_NetworkBehaviour_Int;
                // Returns whatever ApplyOutfit reports, so an invalid outfit index yields false.
                return ApplyOutfit(outfitMSG.IntegerValue);
        }
        return false;
    }
}
