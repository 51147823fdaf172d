/*
 * Lets a player pick up, carry and drop an object over the network, with the host deciding each
 * change. The Carry component's start and stop events, hooked up once by Initialize, call
 * OnStartCarry and OnStopCarry. The host applies StartCarry or StopCarry itself and broadcasts the
 * message, while a client only sends its request to the host and applies changes when Deserialize
 * receives them. While the local player carries the object, Update moves a ghost copy of its mesh
 * to where it would land, and the ghost's gizmo decides whether a drop is allowed. The host also
 * reports the object dead when its zone check fails, and a SetIDBehaviourDead message drops it and
 * then destroys it or moves it to its respawn point.
 */
using System;
using FMODUnity;
using Steamworks;
using UnityEngine;

public class CarryNetworked : MonoBehaviour_ID_Network
{
	/// <summary>
	/// Raised at the very end of OnDestroy, after the network ID and the ghost have been removed.
	/// </summary>
	public Action OnDestroyed;

	public Carry carryScript;

	/// <summary>
	/// Moved onto the carrier's hand while carried, then put back under startingParent at the drop
	/// point, with its scale from Start restored.
	/// </summary>
	[SerializeField]
	protected Transform objectToParent;

	/// <summary>
	/// First-person hand offsets, used only for the local carrier when not in third person; the
	/// thirdP values below are used in every other case.
	/// </summary>
	[SerializeField]
	private Vector3 carryPosOffset = Vector3.zero;

	[SerializeField]
	private Vector3 carryRotOffset = Vector3.zero;

	[SerializeField]
	private Vector3 carryLocalScale = Vector3.one;

	[SerializeField]
	private Vector3 thirdPcarryPosOffset = Vector3.zero;

	[SerializeField]
	private Vector3 thirdPcarryRotOffset = Vector3.zero;

	[SerializeField]
	private Vector3 thirdPcarryLocalScale = Vector3.one;

	[SerializeField]
	private AreaZone zoneLimitation;

	[SerializeField]
	private Transform respawnPoint;

	/// <summary>
	/// Lowest hit-normal y that GetDropPosition accepts: 0 accepts walls and anything facing up, 1
	/// only exactly level ground.
	/// </summary>
	[Range(0f, 1f)]
	[SerializeField]
	private float minValidDropAngle;

	/// <summary>
	/// Source of the mesh and materials copied into the ghost; when null, no ghost is built.
	/// </summary>
	[SerializeField]
	private MeshRenderer ghostOriginalRenderer;

	/// <summary>
	/// Shadows of these renderers are switched off for the local carrier while carrying.
	/// </summary>
	[SerializeField]
	private Renderer[] shadowCasters;

	/// <summary>
	/// Only its size is used, copied onto the ghost's GizmoBox that AllowPlacement tests.
	/// </summary>
	[SerializeField]
	private GizmoBox occupyingGizmo;

	/// <summary>
	/// When true, the carry offsets also set local scale.
	/// </summary>
	[SerializeField]
	protected bool changeScale;

	[FMODUnity.EventRef]
	[SerializeField]
	protected string eventRef_startCarry;

	[FMODUnity.EventRef]
	[SerializeField]
	protected string eventRef_stopCarry = string.Empty;

	public AreaZone ZoneLimitation
	{
		set
		{
			zoneLimitation = value;
		}
	}

	protected Raft_Network network;

	/// <summary>
	/// Guards Initialize against running twice and tells OnDestroy whether the network ID was
	/// registered.
	/// </summary>
	private bool hasBeenInitialized;

	/// <summary>
	/// Root of the ghost, built lazily by HandleGhost and destroyed together with this object.
	/// </summary>
	protected Transform currentGhost;

	protected Transform startingParent;

	/// <summary>
	/// Stays null when occupyingGizmo is unset, and then every drop is allowed.
	/// </summary>
	protected GizmoBox currentGhostGizmo;

	private Vector3 originalScale;

	protected virtual void Start()
	{
		network = ComponentManager<Raft_Network>.Value;
		// Captured before any carry so StopCarry can undo scale changes made when changeScale is
		// set.
		originalScale = objectToParent.localScale;
	}

	/// <summary>
	/// Drops the object at the carrier's feet before it goes away, unhooking the perspective
	/// listener first when the carrier is local.
	/// </summary>
	public void OnPreDestroy()
	{
		if (carryScript != null && carryScript.carryingPlayer != null)
		{
			if (carryScript.carryingPlayer.IsLocalPlayer)
			{
				ListenToCharacterPerspectiveChange(carryScript.carryingPlayer, value: false);
			}
			StopCarry(carryScript.carryingPlayer, carryScript.carryingPlayer.FeetPosition);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Only an initialized instance registered its ID and can own a ghost.
		if (hasBeenInitialized)
		{
			NetworkIDManager.RemoveNetworkID(this, typeof(CarryNetworked));
			if (currentGhost != null)
			{
				UnityEngine.Object.Destroy(currentGhost.gameObject);
			}
		}
		if (OnDestroyed != null)
		{
			OnDestroyed();
		}
	}

	protected virtual void Update()
	{
		// A normalized distance of zero or less ends the object: only the host reports it dead,
		// and the ghost is not updated that frame.
		if (Raft_Network.IsHost && zoneLimitation != null && network != null && zoneLimitation.GetNormalizedDistanceToPoint(carryScript.transform.position) <= 0f)
		{
			NetworkIDManager.SendIDBehaviourDead(ObjectIndex, typeof(CarryNetworked), true);
		}
		else if (carryScript.IsBeingCarried && carryScript.carryingPlayer.IsLocalPlayer)
		{
			HandleGhost();
		}
	}

	/// <summary>
	/// The host applies the carry first and broadcasts only if StartCarry accepted it; a client
	/// changes nothing itself and sends the request to the host, leaving the change to Deserialize.
	/// </summary>
	protected virtual void OnStartCarry(Network_Player player)
	{
		// network may still be unset if this runs before Start.
		if (network == null)
		{
			network = ComponentManager<Raft_Network>.Value;
		}
		Message_NetworkBehaviour_ID_SteamID message = new Message_NetworkBehaviour_ID_SteamID(Messages.StartCarryItem, network.NetworkIDManager, ObjectIndex, player.steamID);
		if (Raft_Network.IsHost)
		{
			if (StartCarry(player))
			{
				network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
		}
		else
		{
			network.SendP2P(network.HostID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}

	/// <summary>
	/// A non-forced drop is refused while the ghost overlaps a player. The drop point is computed
	/// on the dropping side and sent in the message, so peers place the object where this player
	/// aimed instead of repeating the raycast.
	/// </summary>
	protected virtual void OnStopCarry(Network_Player player, bool force)
	{
		if (!force && !AllowPlacement())
		{
			return;
		}
		Vector3 dropPosition = GetDropPosition(player, force);
		Message_StopCarryPosition message = new Message_StopCarryPosition(Messages.StopCarryItem, network.NetworkIDManager, ObjectIndex, player.steamID, dropPosition);
		if (Raft_Network.IsHost)
		{
			StopCarry(player, dropPosition);
			network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
		else
		{
			network.SendP2P(network.HostID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}

	/// <summary>
	/// Must be called before carrying works: it hooks the Carry events and registers the network
	/// ID. Later calls do nothing, so a second index is ignored.
	/// </summary>
	public void Initialize(uint objectIndex, Transform startingParent)
	{
		if (!hasBeenInitialized)
		{
			hasBeenInitialized = true;
			carryScript.OnStartCarry += OnStartCarry;
			carryScript.OnStopCarry += OnStopCarry;
			this.startingParent = startingParent;
			ObjectIndex = objectIndex;
			NetworkIDManager.AddNetworkID(this, typeof(CarryNetworked));
		}
	}

	public virtual RGD_CarryNetwork GetSaveData()
	{
		return new RGD_CarryNetwork(this);
	}

	/// <summary>
	/// Runs each frame for the local carrier. On first use it builds an empty root with a child
	/// copying the original's mesh, materials and local transform, so placing the root at the drop
	/// point shows the mesh offset just as on the real object.
	/// </summary>
	private void HandleGhost()
	{
		if (ghostOriginalRenderer != null && currentGhost == null)
		{
			GameObject gameObject = new GameObject("ghost");
			currentGhost = gameObject.transform;
			GameObject gameObject2 = new GameObject("ghost");
			MeshRenderer meshRenderer = gameObject2.AddComponent<MeshRenderer>();
			MeshFilter meshFilter = gameObject2.AddComponent<MeshFilter>();
			if (occupyingGizmo != null)
			{
				GizmoBox gizmoBox = gameObject2.AddComponent<GizmoBox>();
				gizmoBox.size = occupyingGizmo.size;
				currentGhostGizmo = gizmoBox;
			}
			meshRenderer.sharedMaterials = ghostOriginalRenderer.sharedMaterials;
			meshFilter.sharedMesh = ghostOriginalRenderer.GetComponent<MeshFilter>().sharedMesh;
			MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
			meshRenderer.GetPropertyBlock(materialPropertyBlock);
			// The ghost shares materials with the original, so shimmer is zeroed through a
			// property block instead of on the material.
			materialPropertyBlock.SetFloat("_Shimmer", 0f);
			meshRenderer.SetPropertyBlock(materialPropertyBlock);
			gameObject2.transform.SetParentSafe(gameObject.transform);
			gameObject2.transform.localPosition = ghostOriginalRenderer.transform.localPosition;
			gameObject2.transform.localEulerAngles = ghostOriginalRenderer.transform.localEulerAngles;
			gameObject2.transform.localScale = ghostOriginalRenderer.transform.localScale;
		}
		if (currentGhost != null)
		{
			currentGhost.position = GetNewGhostPosition(force: false);
			SetGhostRotation();
			// Drop text is hidden when the ghost fell back to the player's feet, which is what
			// GetDropPosition returns when no valid surface is aimed at.
			carryScript.AllowDisplayText = currentGhost.position != carryScript.carryingPlayer.FeetPosition;
		}
	}

	protected virtual void SetGhostRotation()
	{
		currentGhost.eulerAngles = Vector3.zero;
	}

	protected virtual Vector3 GetNewGhostPosition(bool force)
	{
		return GetDropPosition(carryScript.carryingPlayer, force);
	}

	/// <summary>
	/// Returns the cursor hit point on an accepted surface within 1.3 times the use distance, else
	/// the player's feet; forced drops always use the feet and a null player gives the origin.
	/// Example: a 45-degree slope has normal y of about 0.71, so with minValidDropAngle 0.8 it
	/// falls back to the feet, while flat ground (y = 1) is accepted.
	/// </summary>
	protected Vector3 GetDropPosition(Network_Player player, bool force)
	{
		if (player == null)
		{
			return Vector3.zero;
		}
		if (force)
		{
			return player.FeetPosition;
		}
		if (Helper.HitAtCursor(out var hitInfo, Player.UseDistance * 1.3f, LayerMasks.MASK_Obstruction, QueryTriggerInteraction.Ignore) && hitInfo.normal.y >= minValidDropAngle)
		{
			return hitInfo.point;
		}
		return player.FeetPosition;
	}

	/// <summary>
	/// Applies a carry on this peer and fails if the object is already carried. The body is made
	/// kinematic so physics does not move it while it hangs on the hand. On the first carry no
	/// ghost exists yet, so it appears only once HandleGhost builds it.
	/// </summary>
	public virtual bool StartCarry(Network_Player player)
	{
		if (player == null || carryScript == null || carryScript.carryingPlayer != null)
		{
			return false;
		}
		if (carryScript.body != null)
		{
			carryScript.body.isKinematic = true;
		}
		if (player.IsLocalPlayer)
		{
			SetGhostActiveStatus(active: true);
			SetShadowMode(castShadows: false);
		}
		if (eventRef_startCarry != string.Empty)
		{
			PlayOneShot(eventRef_startCarry, base.transform.position);
		}
		carryScript.StartCarrying(player);
		SetStartCarriedOffsets(player);
		return true;
	}

	/// <summary>
	/// Undoes StartCarry and fails when nobody is carrying. SetStopCarriedOffsets first places the
	/// object under the player's parent, then the block below overrides that with startingParent,
	/// the original scale and the given position, so the drop point is where it ends up.
	/// </summary>
	protected bool StopCarry(Network_Player player, Vector3 position)
	{
		if (player == null || carryScript == null || carryScript.carryingPlayer == null)
		{
			return false;
		}
		if (carryScript.body != null)
		{
			carryScript.body.isKinematic = false;
		}
		if (player.IsLocalPlayer)
		{
			SetGhostActiveStatus(active: false);
			SetShadowMode(castShadows: true);
		}
		if (eventRef_stopCarry != string.Empty)
		{
			PlayOneShot(eventRef_stopCarry, position);
		}
		carryScript.StopCarrying(player);
		SetStopCarriedOffsets(player);
		if (objectToParent != null)
		{
			objectToParent.transform.SetParentSafe(startingParent);
			objectToParent.localScale = originalScale;
			objectToParent.transform.position = position;
		}
		return true;
	}

	/// <summary>
	/// Remote carriers always get third-person offsets; the local carrier gets first-person offsets
	/// unless in third person, and subscribes so OnPerspectiveSwap can switch them later.
	/// </summary>
	private void SetStartCarriedOffsets(Network_Player player)
	{
		if (player == null || player.rightHandParent == null || player.currentModel == null || objectToParent == null)
		{
			return;
		}
		objectToParent.transform.SetParent(player.rightHandParent);
		Vector3 localPosition = thirdPcarryPosOffset;
		Vector3 localEulerAngles = thirdPcarryRotOffset;
		Vector3 localScale = thirdPcarryLocalScale;
		if (player.IsLocalPlayer)
		{
			ListenToCharacterPerspectiveChange(player, value: true);
			if (!player.currentModel.thirdPersonSettings.ThirdPersonState)
			{
				localPosition = carryPosOffset;
				localEulerAngles = carryRotOffset;
				localScale = carryLocalScale;
			}
		}
		objectToParent.transform.localPosition = localPosition;
		objectToParent.transform.localEulerAngles = localEulerAngles;
		if (changeScale)
		{
			objectToParent.transform.localScale = localScale;
		}
	}

	private void SetStopCarriedOffsets(Network_Player player)
	{
		objectToParent.transform.SetParent(player.transform.parent);
		objectToParent.transform.position = player.transform.position - player.transform.up * 0.9f;
		objectToParent.transform.rotation = Quaternion.Euler(Vector3.zero);
		if (changeScale)
		{
			objectToParent.transform.localScale = Vector3.one;
		}
		if (player.IsLocalPlayer)
		{
			ListenToCharacterPerspectiveChange(player, value: false);
		}
	}

	/// <summary>
	/// Each subscription with true needs a matching call with false, or OnPerspectiveSwap keeps
	/// moving the object after the carry ends.
	/// </summary>
	protected void ListenToCharacterPerspectiveChange(Network_Player playerNetwork, bool value)
	{
		if (value)
		{
			playerNetwork.currentModel.thirdPersonSettings.OnThirdpersonModelChange += OnPerspectiveSwap;
		}
		else
		{
			playerNetwork.currentModel.thirdPersonSettings.OnThirdpersonModelChange -= OnPerspectiveSwap;
		}
	}

	protected void PlayOneShot(string eventRef, Vector3 position)
	{
		if (!string.IsNullOrEmpty(eventRef))
		{
			RuntimeManager.PlayOneShot(eventRef, position);
		}
	}

	/// <summary>
	/// Reapplies the same offset sets SetStartCarriedOffsets picks, whenever the local carrier
	/// switches perspective.
	/// </summary>
	private void OnPerspectiveSwap(bool toThirdPerson)
	{
		if (!(objectToParent == null))
		{
			Vector3 localPosition = (toThirdPerson ? thirdPcarryPosOffset : carryPosOffset);
			Vector3 localEulerAngles = (toThirdPerson ? thirdPcarryRotOffset : carryRotOffset);
			Vector3 localScale = (toThirdPerson ? thirdPcarryLocalScale : carryLocalScale);
			objectToParent.transform.localPosition = localPosition;
			objectToParent.transform.localEulerAngles = localEulerAngles;
			if (changeScale)
			{
				objectToParent.transform.localScale = localScale;
			}
		}
	}

	/// <summary>
	/// Blocks a drop only when the ghost's gizmo overlaps something on the players mask.
	/// </summary>
	protected bool AllowPlacement()
	{
		if (currentGhostGizmo == null)
		{
			return true;
		}
		if (currentGhostGizmo.IsColliding(false, LayerMasks.MASK_Players, 1f, QueryTriggerInteraction.Ignore))
		{
			return false;
		}
		return true;
	}

	protected void SetGhostActiveStatus(bool active)
	{
		if (currentGhost != null)
		{
			currentGhost.gameObject.SetActiveSafe(active);
		}
	}

	/// <summary>
	/// Null entries in the array are skipped.
	/// </summary>
	protected void SetShadowMode(bool castShadows)
	{
		if (shadowCasters == null || shadowCasters.Length == 0)
		{
			return;
		}
		Renderer[] array = shadowCasters;
		foreach (Renderer renderer in array)
		{
			if (!(renderer == null))
			{
				renderer.shadowCastingMode = (castShadows ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off);
			}
		}
	}

	/// <summary>
	/// Applies carry changes broadcast by the host or requested by a client. A message of the wrong
	/// class casts to null, and IsSentBy then rejects it.
	/// </summary>
	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		if (network == null)
		{
			network = ComponentManager<Raft_Network>.Value;
		}
		switch (msg.Type)
		{
		case Messages.StartCarryItem:
		{
			Message_NetworkBehaviour_ID_SteamID message_NetworkBehaviour_ID_SteamID = msg as Message_NetworkBehaviour_ID_SteamID;
			if (!IsSentBy(message_NetworkBehaviour_ID_SteamID, remoteID))
			{
				return false;
			}
			return StartCarry(network.GetPlayerFromID(message_NetworkBehaviour_ID_SteamID.SteamID));
		}
		case Messages.StopCarryItem:
		{
			Message_StopCarryPosition message_StopCarryPosition = msg as Message_StopCarryPosition;
			if (!IsSentBy(message_StopCarryPosition, remoteID))
			{
				return false;
			}
			return StopCarry(network.GetPlayerFromID(message_StopCarryPosition.SteamID), message_StopCarryPosition.Position);
		}
		// The carrier drops the object first; with no respawn point it is destroyed, otherwise it
		// is moved to the respawn point.
		case Messages.SetIDBehaviourDead:
			if (respawnPoint == null)
			{
				OnPreDestroy();
				UnityEngine.Object.Destroy(base.gameObject);
			}
			else
			{
				OnPreDestroy();
				base.transform.position = respawnPoint.position;
				base.transform.rotation = respawnPoint.rotation;
			}
			return true;
		default:
			return base.Deserialize(msg, remoteID);
		}
	}

	/// <summary>
	/// On the host, a message counts only if the player it names is the peer that sent it; a client
	/// accepts any non-null message.
	/// </summary>
	private static bool IsSentBy(Message_NetworkBehaviour_ID_SteamID msg, CSteamID remoteID)
	{
		return msg != null && (!Raft_Network.IsHost || msg.SteamID == remoteID);
	}
}
