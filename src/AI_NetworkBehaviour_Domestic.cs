/*
 * Drives a tameable animal across host and clients: capture, carrying by a player, hunger, raft
 * parenting and save or join data. Capture and carry events from the CaptureAnimal and Carry
 * children go through the On* wrappers. On the host these apply the change directly and broadcast
 * it. On a client they forward it to the host, and incoming messages reach the same methods
 * through Deserialize. Setting DomesticState always runs RefreshDomesticState, which picks the
 * matching AI state and decides whether the animal is parented to the shared lockedPivot. Hunger
 * ticks only on the host, and its starving flag reaches clients through Message_Domestic_Update.
 */
using System;
using System.Collections;
using UnityEngine;
using FMODUnity;
using Steamworks;

public class AI_NetworkBehaviour_Domestic : AI_NetworkBehaviour_Animal {

	//Local values that get created and set when someone loads
	private DomesticStateType _domesticState;
	/// <summary>
	/// Optional; when present its chosen material index is sent to clients and restored from
	/// messages.
	/// </summary>
	public RareMaterial rareMaterialScript;

	//Offsets
	[SerializeField]
	protected Vector3 carryPosOffset;
	/// <summary>
	/// Carry offsets come in pairs, one for a first-person carrier and one for the third-person
	/// model, applied relative to the carrying player's right hand.
	/// </summary>
	[SerializeField]
	protected Vector3 carryRotOffset = Vector3.zero;
	[SerializeField]
	protected Vector3 thirdPcarryPosOffset;
	[SerializeField]
	protected Vector3 thirdPcarryRotOffset = Vector3.zero;

	//State references
	[SerializeField]
	private AI_State defaultRaftState;
	[SerializeField]
	private AI_State defaultLandmarkState;
	[SerializeField]
	private AI_State capturedState;
	[SerializeField]
	private AI_State carriedState;

	[SerializeField]
	private AI_State hungryState;

    [SerializeField]
    private AI_State eatState;

    [SerializeField]
    private AI_State_Domestic_Water waterState;

	/// <summary>
	/// Shown only while the animal is tamed or being carried; Start, QuickTame and the create
	/// message toggle it.
	/// </summary>
	[SerializeField]
	public TextWriterObject nameTag;

	//Networking VALUES
	bool isNetworkPositionLocal = false;

	[HideInInspector]
	public Carry carryScript;
	[HideInInspector]
	public CaptureAnimal captureScript;

	/// <summary>
	/// Shared transform that raft-bound animals are parented to; filled from GameManager in Start,
	/// or lazily in RefreshDomesticState.
	/// </summary>
	[HideInInspector]
	public Transform lockedPivot;

	//References
	protected AI_StateMachine_Domestic stateMachine_Domestic;

    private AI_Movement movement;

    //Hunger variables
    private float totalStarveTime = 60f;
    private float _hungerTimer;
	/// <summary>
	/// Counts down only while starving in the default raft state; reaching zero lets HandleHunger
	/// switch to the hungry state.
	/// </summary>
	private float backToHungerStateCooldown;

	//Achievement init values
	private bool hasGivenAchievment = false;

	public bool IsTamed { get; set; }

	/// <summary>
	/// True only for a tamed animal whose hunger timer is still above zero.
	/// </summary>
	public bool IsDomestic {
		get {
			return !IsStarving && IsTamed;
		}
	}
	public bool IsStarving {
		get {
			return HungerTimer <= 0f;
		}
	}
	public float HungerTimer {
		get {
			return this._hungerTimer;
		}
		set {
			this._hungerTimer = value;
		}
	}
	public DomesticStateType DomesticState {
		get {
			return this._domesticState;
		}
		// The setter always runs RefreshDomesticState, even when the value is unchanged, so
		// assigning it can also change AI state and parent.
		set {
			this._domesticState = value;
            RefreshDomesticState();
		}
	}

	public float CooldownToHungerState {
		get {
			return backToHungerStateCooldown;
		}
		set {
			backToHungerStateCooldown = value;
		}
	}

	protected override void Awake() {
		base.Awake();

		//Setup references
		movement = GetComponentInChildren<AI_Movement>();
		stateMachine_Domestic = GetComponent<AI_StateMachine_Domestic>();
		InitializeCarryScript();
		InitializeCaptureScript();
	}

	/// <summary>
	/// Only the host, outside menus and for animals not restored from a save, rolls a rare
	/// material, broadcasts it and sets the starting hunger; loaded animals keep their saved
	/// values.
	/// </summary>
	protected override void Start() {
		base.Start();

		if (GameManager.Singleton != null) {
			lockedPivot = GameManager.Singleton.lockedPivot;
		}

        totalStarveTime = GameModeValueManager.GetCurrentGameModeValue().domesticVariables.starveTime;

		if (Raft_Network.IsHost && !Raft_Network.InMenuScene && !hasBeenLoaded) {
			//We dont want to randomize the meshes on menu screens
			if (rareMaterialScript != null) {
				rareMaterialScript.AssignRandomRareMaterial();
				Message_RareMaterial msg_RareMaterial = new Message_RareMaterial(Messages.RareMaterial, Network.NetworkIDManager, ObjectIndex, rareMaterialScript);
				Network.RPC(msg_RareMaterial, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}

			//Start the game with default star time
			HungerTimer = GameModeValueManager.GetCurrentGameModeValue().domesticVariables.startHunger;
		}

		if (!hasBeenLoaded && !IsTamed) {
			SetNameTagEnabled(false);
		} else if (IsTamed) {
			SetNameTagEnabled(true);
        }

		if (Raft_Network.InMenuScene) {
			DomesticState = DomesticStateType.Raft;
		}
	}

	/// <summary>
	/// Runs on host and clients; the layer follows the actual parent each frame, whatever
	/// DomesticState says.
	/// </summary>
	protected override void Update() {
		base.Update();
		if (networkEntity.IsDead)
			return;

		//Handle layer being switched
		if (transform.parent == lockedPivot) {
			this.gameObject.layer = (int)LayerMasks.MASK_DomesticRaftCollision;
		} else {
			this.gameObject.layer = (int)LayerMasks.MASK_DomesticLandmarkCollision;
		}

		// Do calculations for animation speed parameter, so the speed stays at normal speed when the char is
		// stuck for example, in host mode only
		if (DomesticState == DomesticStateType.Raft && !carryScript.IsBeingCarried && stateMachine_Domestic.movement.MovementType == MovementType.CharacterController) {
			if (transform.SetParentSafe(lockedPivot)) {
				Debug.Log("Setting domestic behaviour parent to locked pivot since it is in DomesticStateType=Raft");
			}

			// Reset the rotation so the state machine doesn't rotate with the platform
			Vector3 euler = stateMachine_Domestic.transform.localEulerAngles;
			euler.x = euler.z = 0;
			stateMachine_Domestic.transform.localEulerAngles = Vector3.zero;

			// Proceed to rotation the model with the platform
			if (movement.model != null) {
				euler = movement.model.localEulerAngles;
				euler.x = euler.z = 0;
				movement.model.localEulerAngles = euler;
			}


			// Velocity is passed through Helper.MapValue with 0..MovementSpeed as input range and
			// 0..1 as output. Clients use MovementSpeed itself, which the later Clamp01 caps at 1.
			float calc = stateMachine_Domestic.movement.characterController.velocity.magnitude;
			calc = Helper.MapValue(0, stateMachine_Domestic.movement.MovementSpeed, calc, 0, 1);
			if (!Raft_Network.IsHost) { // On remote clients, use the movement speed as animation speed
				calc = stateMachine_Domestic.movement.MovementSpeed;
			}

			// Small values snap to zero so jitter does not start the walk cycle. The Speed
			// parameter then moves at most 7 units per second, so with deltaTime 0.02 it steps
			// 0.14 per frame and needs about 8 frames to go from 0 to 1.
			if (calc <= 0.15) {
				calc = 0f;
			}

			float currentSpeed = stateMachine_Domestic.animController.GetFloat("Speed"); 
			stateMachine_Domestic.animController.SetFloat("Speed", Mathf.MoveTowards(currentSpeed, Mathf.Clamp01(calc), Time.deltaTime * 7));
		}
	}

	/// <summary>
	/// The early return skips the base host update entirely in menu scenes, not just the hunger
	/// handling.
	/// </summary>
	protected override void UpdateHost() {
		if (Raft_Network.InMenuScene)
			return;
		
		base.UpdateHost();

		if (IsTamed) {
			HandleHunger();
			HandleStarving();
		}
	}

	/// <summary>
	/// Skipped while carried because the carrier's hand owns the transform. Otherwise the parent is
	/// set first, so the lerp treats networkPosition in the same space the host sent it in.
	/// </summary>
	protected override void UpdateRemoteclient() {
		if (carryScript.IsBeingCarried)
			return;

		if (isNetworkPositionLocal) {
			stateMachine_Domestic.transform.SetParentSafe(lockedPivot);
		} else {
			stateMachine_Domestic.transform.SetParentSafe(null);
		}

		LerpMovement(networkPosition, isNetworkPositionLocal);
		LerpRotation(networkEuler);
	}

	/// <summary>
	/// Any other enum value leaves the layer unchanged.
	/// </summary>
	protected void SetObjectLayerDependingOnState(DomesticStateType type) {
		switch (type) {
			case DomesticStateType.Raft:
				this.gameObject.layer = (int)LayerMasks.MASK_DomesticRaftCollision;
				break;
			case DomesticStateType.Landmark:
			case DomesticStateType.Water:
				this.gameObject.layer = (int)LayerMasks.MASK_DomesticLandmarkCollision;
				break;
		}
	}

	//Capture wrappers
	private void OnCaptured() {
		if (DomesticState == DomesticStateType.Water) {
			return;
		}

		Message_AnimalCaptured msg = new Message_AnimalCaptured(Messages.AnimalCaptured, Network.NetworkIDManager, ObjectIndex, true);
		if (Raft_Network.IsHost) {
			Captured();
			if (Network != null) {
				Network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
		} else {
			if (Network != null) {
				Network.SendP2P(Network.HostID, msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
		}
	}

	//Carry wrappers
	private void OnStartCarry(Network_Player player) {
		Message_NetworkBehaviour_ID_SteamID msg = new Message_NetworkBehaviour_ID_SteamID(Messages.StartCarryAIBehaviour, (MonoBehaviour_Network)Network.NetworkIDManager, ObjectIndex, player.steamID);

		if (Raft_Network.IsHost) {
			StartCarry(player);
			if (Network != null) {
				Network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
		} else {
			if (Network != null) {
				Network.SendP2P(Network.HostID, msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
		}
	}

	private void OnStopCarry(Network_Player player, bool force) {
		Message_NetworkBehaviour_ID_SteamID msg = new Message_NetworkBehaviour_ID_SteamID(Messages.StopCarryAIBehaviour, (MonoBehaviour_Network)Network.NetworkIDManager, ObjectIndex, player.steamID);

		if (Raft_Network.IsHost) {
			StopCarry(player);
			if (Network != null) {
				Network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
		} else {
			if (Network != null) {
				Network.SendP2P(Network.HostID, msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
		}
	}

	/// <summary>
	/// Called for local taming and from network messages. Only the host re-broadcasts, so a client
	/// applying it never echoes it. Assigning DomesticState moves the animal to the default raft
	/// state.
	/// </summary>
	protected virtual void QuickTame() {
		IsTamed = true;

		carryScript.EnableCollider();
		DomesticState = DomesticStateType.Raft;
		SetNameTagEnabled(true);

		if (Raft_Network.IsHost) {
			Message_NetworkBehaviour_ID msg = new Message_NetworkBehaviour_ID(Messages.QuickTameAnimal, Network.NetworkIDManager, ObjectIndex);
			Network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}

	/// <summary>
	/// Very much a hack, but we need to delay it one frame if we're using the quick tame on net message.
	/// This is due to the fact that the capture UI sets this boolean after the net message, but we wanna prevent that from having an effect.
	/// </summary>
	public void QuickTameLate() {
		StartCoroutine(QuickTameDelayed());
	}

	/// <summary>
	/// Waits 0.05 seconds of scaled time rather than exactly one frame.
	/// </summary>
	private IEnumerator QuickTameDelayed() {
		yield return new WaitForSeconds(0.05f);
		QuickTame();
	}

	public override void SetNetworkIndexes(uint objectIndex, uint entityObjectIndex) {
		base.SetNetworkIndexes(objectIndex, entityObjectIndex);

		// Runs after the base call so the name tag is bound to the entity once its indexes are
		// set.
		nameTag.Initialize(networkEntity);
	}

	public virtual void SetNameTagEnabled(bool value) {
		if (nameTag != null) {
			nameTag.gameObject.SetActiveSafe(value);
		}
	}

	/// <summary>
	/// Does nothing when the domestic state machine is missing. The rare-animal achievement needs a
	/// randomized index above 0, so index 0 counts as ordinary.
	/// </summary>
	protected virtual void Captured() {
		if (stateMachine_Domestic != null) {
			stateMachine_Domestic.ChangeState(capturedState);
			RuntimeManager.PlayOneShotSafe(stateMachine_Domestic.eventRef_distressed, transform.position);
			if (!hasGivenAchievment) {
				hasGivenAchievment = true;
				AchievementHandler.AddCapturedAnimal(1);
				if (rareMaterialScript != null && rareMaterialScript.randomizer.lastRandomizedIndex > 0) {
					AchievementHandler.UnlockAchievement(AchievementType.ach_captureRareAnimal);
				}
			}
		}
	}

	/// <summary>
	/// Used when joining a session where the animal is already carried; the delay gives the player
	/// object time to be set up.
	/// </summary>
	private IEnumerator StartCarryDelayed(Network_Player player, float delay) {
		yield return new WaitForSeconds(delay);
		StartCarry(player);
	}

	/// <summary>
	/// Returns false when there is no Carry script or someone already carries the animal. Movement
	/// and water floating stop before the animal is reparented to the hand, and the capture flags
	/// are cleared so it cannot be captured while held.
	/// </summary>
	protected virtual bool StartCarry(Network_Player player) {
		// Successfully carried
		if (carryScript == null || carryScript.carryingPlayer != null)
			return false;

		if (movement != null) {
			movement.SetMovementType(MovementType.None);
			movement.waterFloat.DeActivate();
		}

		if (carryScript != null) {
			SetStartCarriedOffsets(player);
			carryScript.StartCarrying(player);
		}

		if (stateMachine_Domestic != null) {
			stateMachine_Domestic.ChangeState(carriedState);
		}

		if (captureScript != null) {
			captureScript.IsCaptured = false;
			captureScript.IsCapturable = false;
		}

		SetNameTagEnabled(true);
		return true;
	}

	/// <summary>
	/// Returns false unless a player is given and someone is carrying. After release the animal
	/// sits 0.9 units below the player along the player's up axis, then
	/// SetDomesticStateDependingOnPlayerState picks raft, landmark or water from where the player
	/// stands.
	/// </summary>
	protected virtual bool StopCarry(Network_Player player) {
		// Successfully stopped carrying
		if (player == null || carryScript == null || carryScript.carryingPlayer == null)
			return false;

		if (carryScript != null) {
			carryScript.StopCarrying(player);
			SetStopCarriedOffsets(player);
		}

		//Restore the spawn, to make the immortal escape incident not happen
		foreach (AI_State_CirculateSpawn component in base.GetComponentsInChildren<AI_State_CirculateSpawn>(true)) {
			component.SetNewSpawnPoint(stateMachine_Domestic.transform.position);
		}

		if (captureScript != null) {
			captureScript.IsCapturable = true;
		}

		SetDomesticStateDependingOnPlayerState(player);
		movement.useGravity = true;

		return true;
	}

	/// <summary>
	/// Remote carriers always use the third-person offsets because others see their third-person
	/// model. Only the local carrier subscribes to perspective changes; SetStopCarriedOffsets
	/// removes that subscription.
	/// </summary>
	protected virtual void SetStartCarriedOffsets(Network_Player player) {
		if (player == null || player.rightHandParent == null || player.currentModel == null || stateMachine_Domestic == null) {
			return;
		}

		stateMachine_Domestic.transform.SetParent(player.rightHandParent);

		if (player.IsLocalPlayer) {
			ListenToCharacterPerspectiveChange(player, true);
			if (player.currentModel.thirdPersonSettings.ThirdPersonState) {
				stateMachine_Domestic.transform.localPosition = thirdPcarryPosOffset;
				stateMachine_Domestic.transform.localEulerAngles = thirdPcarryRotOffset;
			} else {
				stateMachine_Domestic.transform.localPosition = carryPosOffset;
				stateMachine_Domestic.transform.localEulerAngles = carryRotOffset;
			}
		} else {
			stateMachine_Domestic.transform.localPosition = thirdPcarryPosOffset;
			stateMachine_Domestic.transform.localEulerAngles = thirdPcarryRotOffset;
		}
		stateMachine_Domestic.movement.model.localEulerAngles = Vector3.zero;
	}

	protected virtual void SetStopCarriedOffsets(Network_Player player) {
		stateMachine_Domestic.transform.SetParent(player.transform.parent);
		stateMachine_Domestic.transform.position = player.transform.position - (player.transform.up * (0.9f));
		stateMachine_Domestic.transform.rotation = Quaternion.Euler(Vector3.zero);

		// Restores the uniform scale from scaledSize after the animal has been parented to the
		// hand.
		stateMachine_Domestic.transform.localScale = new Vector3(scaledSize, scaledSize, scaledSize);

		if (player.IsLocalPlayer) {
			ListenToCharacterPerspectiveChange(player, false);
		}
	}

	private void ListenToCharacterPerspectiveChange(Network_Player playerNetwork, bool value) {
		if (value)
			playerNetwork.currentModel.thirdPersonSettings.OnThirdpersonModelChange += OnPerspectiveSwap;
		else
			playerNetwork.currentModel.thirdPersonSettings.OnThirdpersonModelChange -= OnPerspectiveSwap;
	}

	/// <summary>
	/// Reapplies the carry offsets when the local carrier switches camera perspective while holding
	/// the animal.
	/// </summary>
	private void OnPerspectiveSwap(bool toThirdPerson) {
		if (toThirdPerson) {
			stateMachine_Domestic.transform.localPosition = thirdPcarryPosOffset;
			stateMachine_Domestic.transform.localEulerAngles = thirdPcarryRotOffset;
		} else {
			stateMachine_Domestic.transform.localPosition = carryPosOffset;
			stateMachine_Domestic.transform.localEulerAngles = carryRotOffset;
		}
	}

	//Hunger stuff
	private void HandleHunger() {
		if (captureScript.IsCaptured || networkEntity.IsDead || carryScript.IsBeingCarried)
			return;

		//Don't take treat away, just clamp it when depleted.
		HungerTimer = Mathf.Clamp(HungerTimer - Time.deltaTime, 0f, float.MaxValue);

		// Taken together, these checks only act when the current state is defaultRaftState, so an
		// animal on a landmark or in water never enters the hungry state from here.
		if (IsStarving && stateMachine_Domestic.currentState != hungryState && stateMachine_Domestic.currentState != eatState &&
		stateMachine_Domestic.currentState == defaultRaftState) 
		{
			backToHungerStateCooldown -= Time.deltaTime;
			if (backToHungerStateCooldown <= 0f && stateMachine_Domestic.currentState != waterState) {
				stateMachine_Domestic.ChangeState(hungryState);
			}
		}
	}

	/// <summary>
	/// The host writes the flag to its animator; Message_Domestic_Update reads it back from there
	/// and sends it to clients.
	/// </summary>
	private void HandleStarving() {
		stateMachine_Domestic.animController.SetBool("Starving", IsStarving);
	}

	private void InitializeCaptureScript() {
		captureScript = GetComponentInChildren<CaptureAnimal>();
		if (captureScript != null) {
			captureScript.OnIsCaptured += OnCaptured;
		} else {
			Debug.LogError("Can't find 'CaptureAnimal Script' on self or children of " + gameObject.name);
		}
	}

	/// <summary>
	/// The carry collider starts disabled and QuickTame turns it on, so only tamed animals can be
	/// picked up.
	/// </summary>
	private void InitializeCarryScript() {
		carryScript = GetComponentInChildren<Carry>();
		if (carryScript != null) {
			carryScript.DisableCollider();
			carryScript.OnStartCarry += OnStartCarry;
			carryScript.OnStopCarry += OnStopCarry;
		} else {
			Debug.LogError("Can't find 'Carry Script' on self or children of " + gameObject.name);
		}
	}

	/// <summary>
	/// Checks run in order: water controller, player parented to raft, player airborne, then
	/// grounded. When airborne, a line is cast from the animal straight down to y = -0.5. For
	/// example, a player jumping over open sea finds no ground and the animal gets Water. A hit on
	/// ground that is neither raft nor non-raft leaves the state as it was.
	/// </summary>
	private void SetDomesticStateDependingOnPlayerState(Network_Player player) {
		if (player.PersonController.controllerType == ControllerType.Water) {
			DomesticState = DomesticStateType.Water;
		}
		else if (player.PersonController.HasRaftAsParent) {
			DomesticState = DomesticStateType.Raft;
		}
		else if (!player.PersonController.controller.isGrounded) {
			RaycastHit raycastHit;
			if (Physics.Linecast(transform.position, new Vector3(transform.position.x, -0.5f, transform.position.z), out raycastHit, (int)LayerMasks.MASK_GroundMask, QueryTriggerInteraction.Ignore)) {
				if (Helper.ObjectIsOnLayerParentedToRaft(raycastHit.transform.gameObject, LayerMasks.MASK_GroundMask_Raft)) {
					DomesticState = DomesticStateType.Raft;
				} else if (Helper.ObjectIsOnLayer(raycastHit.transform.gameObject, LayerMasks.MASK_GroundMask_NonRaft)) {
					DomesticState = DomesticStateType.Landmark;
				}
			} else {
				DomesticState = DomesticStateType.Water;
			}
		} else {
			DomesticState = DomesticStateType.Landmark;
		}
	}

	/// <summary>
	/// Fetches lockedPivot if the setter runs before Start has assigned it. The Water branch
	/// ignores changeAIState and does not touch parenting.
	/// </summary>
	private void RefreshDomesticState(bool changeAIState = true) {
		if (lockedPivot == null && GameManager.Singleton != null) {
			lockedPivot = GameManager.Singleton.lockedPivot;
		}

		switch (DomesticState) {
			case DomesticStateType.Landmark:

				if (changeAIState && stateMachine_Domestic.currentState != defaultLandmarkState) {
					stateMachine_Domestic.ChangeState(defaultLandmarkState);
				}

				movement.useGravity = true;
				stateMachine_Domestic.transform.SetParentSafe(null);

				break;
			case DomesticStateType.Raft:
				if (changeAIState && stateMachine_Domestic.currentState != defaultRaftState) {
					stateMachine_Domestic.ChangeState(defaultRaftState);
				}
				
				movement.useGravity = true;

				//Don't handle raft platforms in menus, it sends the animals flying with airdrops
				if (!Raft_Network.InMenuScene) {
					RaycastHit hit;
					// Casts 50 units down from half a unit above the animal. Raft ground, or no
					// ground at all, parents it to lockedPivot; non-raft ground unparents it.
					if (Physics.Raycast(stateMachine_Domestic.transform.position + Vector3.up * 0.5f, Vector3.down, out hit, 50f, (int)LayerMasks.MASK_GroundMask, QueryTriggerInteraction.Ignore)) {
						if (Helper.ObjectIsOnLayerParentedToRaft(hit.transform.gameObject, LayerMasks.MASK_GroundMask_Raft)) {
							stateMachine_Domestic.transform.SetParentSafe(lockedPivot);
						} else if (Helper.ObjectIsOnLayer(hit.transform.gameObject, LayerMasks.MASK_GroundMask_NonRaft)) {
							stateMachine_Domestic.transform.SetParentSafe(null);
						}
					} else {
						stateMachine_Domestic.transform.SetParentSafe(lockedPivot);
					}
				}

				break;
			case DomesticStateType.Water:
                if (stateMachine_Domestic.currentState != waterState) {
					stateMachine_Domestic.ChangeState(waterState);
                }
				break;
		}
	}

    /// <summary>
    /// Fast fix for stepping into water and fixing the state issue
    /// </summary>
    public void SetToMoveState() {
        // Assigns the state field directly instead of going through ChangeState.
        stateMachine_Domestic.currentState = defaultRaftState;
    }

	/// <summary>
	/// Save only animals not tied to a spawner; spawner-bound ones go through Create_SaveData. The
	/// two conditions are complementary, so a living animal is saved by one path and a dead one by
	/// neither.
	/// </summary>
	public override RGD Serialize_Save() {
		if (!ConnectedToSpawner && !networkEntity.IsDead) {
			return new RGD_Domestic(this);
		}
		return null;
	}

	public override RGD_AI_NetworkBehaviour Create_SaveData() {
		if (ConnectedToSpawner && !networkEntity.IsDead) {
			return new RGD_Domestic(this);
		}
		return null;
	}

	public override void OnRestoreFinished(RGD_AI_NetworkBehaviour rgdNetworkBehaviour) {
		base.OnRestoreFinished(rgdNetworkBehaviour);

        RGD_Domestic domesticData = rgdNetworkBehaviour as RGD_Domestic;
        if (domesticData != null) {
            domesticData.RestoreDomesticBehaviour(this);

			// Writes the backing field, not the property, so restoring the state triggers no AI
			// state change or reparenting.
			_domesticState = domesticData.domesticState;

			if (DomesticState == DomesticStateType.Raft) {
				movement.useGravity = true;
			}

			if (!IsTamed) {
				SetNameTagEnabled(false);
			}
        }
		// A save made mid-carry cannot restore the carrier, so the carry is aborted and the animal
		// placed in the raft state.
		if (stateMachine_Domestic.currentState == carriedState) {
			carryScript.AbortCarry();
			DomesticState = DomesticStateType.Raft;
		}
	}

	public override void Serialize_CreateFromIDManager(System.Collections.Generic.List<Message_NetworkBehaviour> msgs) {
		base.Serialize_CreateFromIDManager(msgs);
		// Spawner-bound animals skip this full state. A carrying player is sent as their SteamID,
		// or 0 when nobody carries it.
		if (!ConnectedToSpawner) {
			//Serialize full state!
			msgs.Add(
				new Message_Domestic_Create(Messages.CreateDomestic, Network.NetworkIDManager, ObjectIndex, this,
				(ulong)(carryScript.carryingPlayer ? carryScript.carryingPlayer.steamID.m_SteamID : 0))
			);
			if (rareMaterialScript != null) {
				msgs.Add(new Message_RareMaterial(Messages.RareMaterial, Network.NetworkIDManager, ObjectIndex, rareMaterialScript));
			}
		}
	}

	public override void Serialize_Update() {
		base.Serialize_Update();
	}

	public override void Serialize_Update_Animal() {
		AddMessage(new Message_Domestic_Update(Messages.AINetworkBehaviourUpdate, Network.NetworkIDManager, stateMachine_Domestic, ObjectIndex));
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID) {
		Messages type = msg.Type;
		switch (type) {
			case Messages.CreateDomestic: {
				Message_Domestic_Create _msg = msg as Message_Domestic_Create;

				// A tamed animal that was being carried is handed back to its carrier after 0.25
				// seconds through StartCarryDelayed.
				if (_msg.isTamed) {
					QuickTame();
					if (_msg.SteamID.IsValid()) {
						Network_Player player = ComponentManager<Raft_Network>.Value.GetPlayerFromID(_msg.SteamID);
						if ((bool)player) {
							StartCoroutine(StartCarryDelayed(player, 0.25f));
						}
					}
				} else {
					SetNameTagEnabled(false);
				}

				return false; //Always do this, since we need to render this behaviour in animals
			}
			case Messages.RareMaterial: {
					Message_RareMaterial _msg = msg as Message_RareMaterial;
					_msg.RestoreMaterial(rareMaterialScript);
					return true;
				}
			case Messages.AINetworkBehaviourUpdate: {
				Message_Domestic_Update _msg = msg as Message_Domestic_Update;
					// Breaks instead of returning so base.Deserialize still applies the rest of
					// the update, such as position.
					isNetworkPositionLocal = _msg.ParentedToRaft;
					break;
				}
			case Messages.AnimalCaptured:
				Captured();
				return true;
			case Messages.StartCarryAIBehaviour: {
				Message_NetworkBehaviour_ID_SteamID _msg = msg as Message_NetworkBehaviour_ID_SteamID;
				// The result of StartCarry or StopCarry is returned directly, so a refused carry
				// returns false.
				return StartCarry(Network.GetPlayerFromID(_msg.SteamID));
				}

			case Messages.StopCarryAIBehaviour: {
				Message_NetworkBehaviour_ID_SteamID _msg = msg as Message_NetworkBehaviour_ID_SteamID;
				return StopCarry(Network.GetPlayerFromID(_msg.SteamID));
				}

			case Messages.QuickTameAnimal: {
					QuickTame();
					return false;
				}

		}
		return base.Deserialize(msg, remoteID);
	}

}
