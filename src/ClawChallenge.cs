/*
 * Runs a claw crane puzzle over a grid of slots laid out across a scaled area zone. Four direction
 * buttons step the claw one slot along X or Z, and a fifth lowers it to pick up or drop a liftable
 * object. Presses arrive as network messages: the host checks each one against power, players in
 * the area, motion and grid bounds, while other peers queue successful presses and replay them
 * once the claw is idle. Tween coroutines raise the moving flags that block further input. The
 * claw slot, the held object and the loose objects' positions are saved and restored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using Steamworks;
using UnityEngine;

public class ClawChallenge : MonoBehaviour_ID_Network
{
	[SerializeField]
	private float clawMoveXZTime = 1f;

	[SerializeField]
	private float clawMoveYTime = 1f;

	[SerializeField]
	private float slotSize = 1f;

	[SerializeField]
	private float clawGoDownDistance = 1f;

	[SerializeField]
	private float clawLiftDistance = 0.25f;

	[SerializeField]
	private Vector2Int startSlotIndex = Vector2Int.zero;

	[SerializeField]
	private float startLocalYPosition;

	[SerializeField]
	private AreaZone_PlayerCounter clawArea;

	[SerializeField]
	private Transform clawTransformHorizontal;

	[SerializeField]
	private Transform clawTransformVertical;

	[SerializeField]
	private Transform clawTransform;

	[SerializeField]
	private Transform liftCrateParent;

	[SerializeField]
	private Transform liftableObjectsParent;

	[SerializeField]
	private GameObject ui_electricityParent;

	[SerializeField]
	private GameObject ui_errorText;

	[SerializeField]
	private GameObject ui_readyText;

	[SerializeField]
	[EventRef]
	private string eventRef_moveXZ;

	[SerializeField]
	[EventRef]
	private string eventRef_moveY;

	[SerializeField]
	[EventRef]
	private string eventRef_pickup;

	[SerializeField]
	[EventRef]
	private string eventRef_drop;

	[SerializeField]
	[EventRef]
	private string eventRef_containerHitFloor;

	/// <summary>
	/// Slot index of the claw; y holds the Z slot, matching clawSlotIndexZ in the save record.
	/// </summary>
	[SerializeField]
	private Vector2Int clawSlotIndex;

	[SerializeField]
	private bool clawMovingXZ;

	[SerializeField]
	private bool clawMovingY;

	[HideInInspector]
	public bool hasElectricity;

	private bool hasError;

	[SerializeField]
	private ClawChallengeLiftableObject objectBeingLifted;

	[SerializeField]
	private List<ClawChallengeLiftableObject> liftableObjects;

	private Raft_Network network;

	private InteractableButton_Network_Forwarder buttonForwarder;

	/// <summary>
	/// Used only on non-host peers: presses marked successful wait here until Update replays them
	/// one per frame while the claw is idle.
	/// </summary>
	private Queue<Action> actionQueue = new Queue<Action>();

	/// <summary>
	/// Claw heights used as clawTransform local positions. Top keeps the current x and z and uses
	/// startLocalYPosition. Bottom is clawGoDownDistance along the area's up vector, and lift is
	/// clawLiftDistance back up from bottom. With the defaults and a start height of 0, that gives
	/// 0, -1 and -0.75 along up.
	/// </summary>
	public Vector3 ClawTopPosition => new Vector3(clawTransform.localPosition.x, startLocalYPosition, clawTransform.localPosition.z);

	public Vector3 ClawBottomPosition => ClawTopPosition - clawArea.transform.up * clawGoDownDistance;

	public Vector3 ClawLiftPosition => ClawBottomPosition + clawArea.transform.up * clawLiftDistance;

	/// <summary>
	/// Counts the whole slots that fit along the area's X scale. For example, a scale of 5.5 with
	/// slotSize 1 floors to 5 slots, indexes 0 to 4. Returns 0 without an area.
	/// </summary>
	public int XSlotCount
	{
		get
		{
			if (!(clawArea == null))
			{
				return Mathf.FloorToInt(clawArea.transform.localScale.x / slotSize);
			}
			return 0;
		}
	}

	public int ZSlotCount
	{
		get
		{
			if (!(clawArea == null))
			{
				return Mathf.FloorToInt(clawArea.transform.localScale.z / slotSize);
			}
			return 0;
		}
	}

	public bool ClawIsMoving
	{
		get
		{
			if (!clawMovingXZ)
			{
				return clawMovingY;
			}
			return true;
		}
	}

	/// <summary>
	/// True while an object is attached to the claw; MoveClaw uses it to refuse entering an
	/// occupied slot.
	/// </summary>
	public bool IsLifting => objectBeingLifted != null;

	private void Awake()
	{
		// Collects child buttons, including inactive ones, so network press messages can be routed
		// to the right button.
		buttonForwarder = new InteractableButton_Network_Forwarder(GetComponentsInChildren<InteractableButton_Networked>(includeInactive: true));
	}

	private void Start()
	{
		network = ComponentManager<Raft_Network>.Value;
		// Players entering or leaving the area toggle the error state, which blocks host-side
		// movement and claw use.
		clawArea.OnPlayersInAreaChanged += OnPlayersInAreaChanged;
		Quest questByType = QuestProgressTracker.GetQuestByType(QuestType.TangaroaGeneratorRepaired);
		questByType.OnQuestComplete += OnGeneratorQuestComplete;
		// Power follows the generator quest, both now and when that quest completes later.
		SetElectricityState(questByType.isQuestComplete);
		SetErrorState(state: false);
	}

	private void OnValidate()
	{
		// Editor only: snaps the claw to startSlotIndex whenever the inspector value differs, so
		// the scene shows the starting slot.
		if (!Application.isPlaying && clawSlotIndex != startSlotIndex)
		{
			MoveClaw(startSlotIndex, force: true, instant: true);
		}
	}

	/// <summary>
	/// Draws each slot footprint plus the claw's vertical travel and lift height, converted to
	/// world space through the claw's parent.
	/// </summary>
	private void OnDrawGizmos()
	{
		if (!(clawArea != null))
		{
			return;
		}
		for (int i = 0; i < XSlotCount; i++)
		{
			for (int j = 0; j < ZSlotCount; j++)
			{
				Vector3 slotPositionFromIndex = GetSlotPositionFromIndex(i, j);
				Vector3 size = new Vector3(slotSize, 0.1f, slotSize);
				Gizmos.DrawWireCube(slotPositionFromIndex, size);
			}
		}
		Gizmos.DrawLine(clawTransform.parent.TransformPoint(ClawTopPosition), clawTransform.parent.TransformPoint(ClawBottomPosition));
		Gizmos.DrawSphere(clawTransform.parent.TransformPoint(ClawLiftPosition), 0.05f);
	}

	private void Update()
	{
		// Hosts act on presses directly in Deserialize. Other peers drain the queue here, at most
		// one action per frame and never during a tween, so queued moves play in sequence.
		if (!Raft_Network.IsHost && actionQueue.Count > 0 && !ClawIsMoving)
		{
			Action action = actionQueue.Dequeue();
			action?.Invoke();
		}
	}

	private void FindLiftableObjects()
	{
		// Includes inactive children. Every lookup by uniqueIndex searches this list.
		liftableObjects = GetComponentsInChildren<ClawChallengeLiftableObject>(includeInactive: true).ToList();
	}

	/// <summary>
	/// Editor helper that numbers objects by list position. This keeps indexes unique, as saves and
	/// lookups expect, provided the list order is not changed afterwards.
	/// </summary>
	[ContextMenu("!!!!Assign indexes to liftable object")]
	private void AssignIndexesToLiftableObjects()
	{
		if (liftableObjects.ContainsItems())
		{
			for (int num = 0; num < liftableObjects.Count; num++)
			{
				liftableObjects[num].uniqueIndex = num;
			}
		}
		else
		{
			Debug.LogError("Could not assign indexes, liftableObjects did not contain anything", base.gameObject);
		}
	}

	private void OnPlayersInAreaChanged()
	{
		bool isInArea = clawArea.PlayersIsInArea;
		SetErrorState(isInArea);
	}

	private void OnGeneratorQuestComplete()
	{
		SetElectricityState(state: true);
	}

	public RGD_LandmarkItem_ClawChallenge GetRGDSave()
	{
		RGD_LandmarkItem_ClawChallenge rGD_LandmarkItem_ClawChallenge = new RGD_LandmarkItem_ClawChallenge(GetComponent<LandmarkItem>());
		// A value of -1 marks that nothing is held.
		if (IsLifting)
		{
			rGD_LandmarkItem_ClawChallenge.liftedUniqueIndex = objectBeingLifted.uniqueIndex;
		}
		else
		{
			rGD_LandmarkItem_ClawChallenge.liftedUniqueIndex = -1;
		}
		rGD_LandmarkItem_ClawChallenge.clawSlotIndexX = clawSlotIndex.x;
		rGD_LandmarkItem_ClawChallenge.clawSlotIndexZ = clawSlotIndex.y;
		List<RGD_ClawChallengeLiftableObject> list = new List<RGD_ClawChallengeLiftableObject>();
		// The held object is skipped because it is parented to the claw and is restored through
		// liftedUniqueIndex instead. Null entries are skipped too.
		for (int i = 0; i < liftableObjects.Count; i++)
		{
			ClawChallengeLiftableObject clawChallengeLiftableObject = liftableObjects[i];
			if (!(clawChallengeLiftableObject == null) && (!IsLifting || clawChallengeLiftableObject.uniqueIndex != objectBeingLifted.uniqueIndex))
			{
				RGD_ClawChallengeLiftableObject item = new RGD_ClawChallengeLiftableObject(clawChallengeLiftableObject.uniqueIndex, clawChallengeLiftableObject.transform.localPosition);
				list.Add(item);
			}
		}
		rGD_LandmarkItem_ClawChallenge.rgdLiftableObjects = list.ToArray();
		return rGD_LandmarkItem_ClawChallenge;
	}

	public void RestoreRGDSave(RGD_LandmarkItem_ClawChallenge rgd)
	{
		// Order matters here. First the object is re-attached and the claw set to lift height.
		// Next the slot is applied with force and instant, bypassing host checks and tweens. Last,
		// the loose objects are reparented and placed.
		if (rgd.liftedUniqueIndex >= 0)
		{
			LiftObject(rgd.liftedUniqueIndex);
			MoveTransformToNewLocalPos(clawTransform, ClawLiftPosition);
		}
		MoveClaw(new Vector2Int(rgd.clawSlotIndexX, rgd.clawSlotIndexZ), force: true, instant: true);
		if (rgd.rgdLiftableObjects.ContainsItems())
		{
			RGD_ClawChallengeLiftableObject[] rgdLiftableObjects = rgd.rgdLiftableObjects;
			foreach (RGD_ClawChallengeLiftableObject rgdLiftable in rgdLiftableObjects)
			{
				// Saved entries whose index matches no object are ignored.
				ClawChallengeLiftableObject clawChallengeLiftableObject = liftableObjects.Find((ClawChallengeLiftableObject o) => o.uniqueIndex == rgdLiftable.uniqueIndex);
				if (clawChallengeLiftableObject != null)
				{
					clawChallengeLiftableObject.transform.SetParentSafe(liftableObjectsParent);
					clawChallengeLiftableObject.transform.localPosition = rgdLiftable.LocalPosition;
				}
			}
		}
		// Power is re-read from the quest and the error state is cleared, since the save stores
		// neither.
		SetElectricityState(QuestProgressTracker.GetQuestByType(QuestType.TangaroaGeneratorRepaired).isQuestComplete);
		SetErrorState(state: false);
	}

	/// <summary>
	/// Indexes 0 to 3 step the claw one slot: 0 is +Z, 1 is +X, 2 is -Z and 3 is -X. Index 4 uses
	/// the claw. The power check runs only on the host.
	/// </summary>
	private bool ButtonPress(int buttonIndex)
	{
		if (buttonIndex < 0)
		{
			return false;
		}
		if (Raft_Network.IsHost && !hasElectricity)
		{
			return false;
		}
		switch (buttonIndex)
		{
		case 0:
			return MoveClaw(clawSlotIndex + Vector2Int.up, force: false, instant: false);
		case 1:
			return MoveClaw(clawSlotIndex + Vector2Int.right, force: false, instant: false);
		case 2:
			return MoveClaw(clawSlotIndex + Vector2Int.down, force: false, instant: false);
		case 3:
			return MoveClaw(clawSlotIndex + Vector2Int.left, force: false, instant: false);
		case 4:
			return UseClaw();
		default:
			return false;
		}
	}

	private bool UseClaw()
	{
		// The host rejects use while players are in the area or the claw is moving; other peers
		// skip these checks.
		if (Raft_Network.IsHost)
		{
			if (hasError)
			{
				return false;
			}
			if (ClawIsMoving)
			{
				return false;
			}
		}
		StartCoroutine(UseClawCoroutine());
		return true;
	}

	private IEnumerator UseClawCoroutine()
	{
		// Picking up: if the slot holds an object, the claw drops to the bottom, attaches it, and
		// rises only to the lift height, where it stays while holding. If the slot is empty, it
		// goes down and straight back to the top.
		if (!IsLifting)
		{
			ClawChallengeLiftableObject objectToLift = GetObjectInSlot(clawSlotIndex.x, clawSlotIndex.y);
			if (objectToLift != null)
			{
				clawMovingY = true;
				RuntimeManager.PlayOneShotSafe(eventRef_moveY, clawTransform.position);
				yield return StartCoroutine(MoveTransformToNewLocalPosCoroutine(clawTransform, ClawBottomPosition, clawMoveYTime));
				LiftObject(objectToLift.uniqueIndex);
				RuntimeManager.PlayOneShotSafe(eventRef_moveY, clawTransform.position);
				yield return StartCoroutine(MoveTransformToNewLocalPosCoroutine(clawTransform, ClawLiftPosition, clawMoveYTime));
				clawMovingY = false;
			}
			else
			{
				clawMovingY = true;
				RuntimeManager.PlayOneShotSafe(eventRef_moveY, clawTransform.position);
				yield return StartCoroutine(MoveTransformToNewLocalPosCoroutine(clawTransform, ClawBottomPosition, clawMoveYTime));
				yield return StartCoroutine(MoveTransformToNewLocalPosCoroutine(clawTransform, ClawTopPosition, clawMoveYTime));
				clawMovingY = false;
			}
			yield break;
		}
		// Holding: the object is released into the current slot first, then the claw rises from
		// lift height to the top.
		DropObject(objectBeingLifted.uniqueIndex, clawSlotIndex.x, clawSlotIndex.y);
		clawMovingY = true;
		RuntimeManager.PlayOneShotSafe(eventRef_moveY, clawTransform.position);
		yield return StartCoroutine(MoveTransformToNewLocalPosCoroutine(clawTransform, ClawTopPosition, clawMoveYTime));
		clawMovingY = false;
	}

	private bool MoveClaw(Vector2Int newSlotIndex, bool force, bool instant)
	{
		// Forced moves, used by save restore and the editor, skip these checks, and so do non-host
		// replays.
		if (!force && Raft_Network.IsHost)
		{
			if (hasError)
			{
				return false;
			}
			if (ClawIsMoving)
			{
				return false;
			}
			if (!IsSlotIndexValid(newSlotIndex.x, newSlotIndex.y))
			{
				return false;
			}
			// While holding, the claw cannot move over a slot that contains another object.
			if (IsLifting && GetObjectInSlot(newSlotIndex.x, newSlotIndex.y) != null)
			{
				return false;
			}
		}
		Vector3 slotPositionFromIndex = GetSlotPositionFromIndex(newSlotIndex.x, newSlotIndex.y);
		bool flag = false;
		// X and Z are driven by separate transforms. The horizontal one takes only the slot's X
		// and the vertical one only its Z, each in its own parent space. A forced move sets both
		// axes even if the index is unchanged.
		if (force || newSlotIndex.x - clawSlotIndex.x != 0)
		{
			Vector3 newLocalPosition = new Vector3(clawTransformHorizontal.parent.InverseTransformPoint(slotPositionFromIndex).x, clawTransformHorizontal.localPosition.y, clawTransformHorizontal.localPosition.z);
			// A coroutine cannot start on an inactive GameObject, so in that case the position is
			// set directly, as it is for instant moves.
			if (!instant && base.gameObject.activeInHierarchy)
			{
				StartCoroutine(MoveTransformToNewLocalPosCoroutine(clawTransformHorizontal, newLocalPosition, clawMoveXZTime));
			}
			else
			{
				MoveTransformToNewLocalPos(clawTransformHorizontal, newLocalPosition);
			}
			flag = true;
		}
		if (force || newSlotIndex.y - clawSlotIndex.y != 0)
		{
			Vector3 newLocalPosition2 = new Vector3(clawTransformVertical.localPosition.x, clawTransformVertical.localPosition.y, clawTransformVertical.parent.InverseTransformPoint(slotPositionFromIndex).z);
			if (!instant && base.gameObject.activeInHierarchy)
			{
				StartCoroutine(MoveTransformToNewLocalPosCoroutine(clawTransformVertical, newLocalPosition2, clawMoveXZTime));
			}
			else
			{
				MoveTransformToNewLocalPos(clawTransformVertical, newLocalPosition2);
			}
			flag = true;
		}
		// The sound plays only for animated moves that changed an axis.
		if (flag && !instant)
		{
			RuntimeManager.PlayOneShotSafe(eventRef_moveXZ, clawTransform.position);
		}
		// The index updates immediately, before any tween finishes.
		clawSlotIndex = newSlotIndex;
		return true;
	}

	/// <summary>
	/// Tweens linearly from the current local position to the target over time seconds by
	/// Time.time, with the last step clamped exactly onto the target. For example, with time 1, a
	/// point 0.4 s in is 40% of the way. It raises clawMovingXZ for the whole run, whatever
	/// transform it moves, so ClawIsMoving also covers vertical claw moves and dropped objects.
	/// </summary>
	private IEnumerator MoveTransformToNewLocalPosCoroutine(Transform transform, Vector3 newLocalPosition, float time)
	{
		clawMovingXZ = true;
		float startTime = Time.time;
		Vector3 startPos = transform.localPosition;
		Vector3 endPos = newLocalPosition;
		float normalizedTime = 0f;
		while (normalizedTime < 1f)
		{
			normalizedTime = Mathf.Clamp01((Time.time - startTime) / time);
			MoveTransformToNewLocalPos(transform, Vector3.Lerp(startPos, endPos, normalizedTime));
			yield return null;
		}
		clawMovingXZ = false;
	}

	private void MoveTransformToNewLocalPos(Transform transform, Vector3 newLocalPosition)
	{
		transform.localPosition = newLocalPosition;
	}

	private bool IsSlotIndexValid(int xSlotIndex, int zSlotIndex)
	{
		// The valid range on each axis is 0 to count minus one.
		if (xSlotIndex < 0 || xSlotIndex >= XSlotCount || zSlotIndex < 0 || zSlotIndex >= ZSlotCount)
		{
			return false;
		}
		return true;
	}

	private void LiftObject(int liftObjectIndex)
	{
		// Find returns the first match, so this relies on unique indexes. An unknown index does
		// nothing.
		ClawChallengeLiftableObject clawChallengeLiftableObject = liftableObjects.Find((ClawChallengeLiftableObject o) => o.uniqueIndex == liftObjectIndex);
		if (clawChallengeLiftableObject != null)
		{
			objectBeingLifted = clawChallengeLiftableObject;
			// Parented at the origin of the claw's crate holder so that it moves with the claw.
			objectBeingLifted.transform.SetParentSafe(liftCrateParent);
			objectBeingLifted.transform.localPosition = Vector3.zero;
			RuntimeManager.PlayOneShotSafe(eventRef_pickup, clawTransform.position);
		}
	}

	private void DropObject(int liftObjectIndex, int xSlotIndex, int zSlotIndex)
	{
		ClawChallengeLiftableObject clawChallengeLiftableObject = liftableObjects.Find((ClawChallengeLiftableObject o) => o.uniqueIndex == liftObjectIndex);
		if (clawChallengeLiftableObject != null)
		{
			Vector3 slotPositionFromIndex = GetSlotPositionFromIndex(xSlotIndex, zSlotIndex);
			Vector3 vector = liftableObjectsParent.InverseTransformPoint(slotPositionFromIndex);
			// The target is the slot centre in the objects' parent space, at the height the object
			// had at Awake.
			Vector3 localPosition = new Vector3(vector.x, clawChallengeLiftableObject.startLocalYPosition, vector.z);
			// The drop takes 0.25 s, and the floor-hit sound waits the same time so it plays on
			// landing.
			float num = 0.25f;
			clawChallengeLiftableObject.transform.SetParentSafe(liftableObjectsParent);
			StartCoroutine(MoveTransformToNewLocalPosCoroutine(clawChallengeLiftableObject.transform, localPosition, num));
			// Cleared at once, so IsLifting is false before the drop tween ends.
			objectBeingLifted = null;
			RuntimeManager.PlayOneShotSafe(eventRef_drop, clawTransform.position);
			StartCoroutine(PlayBoxHitFloorSound(slotPositionFromIndex, num));
		}
	}

	private IEnumerator PlayBoxHitFloorSound(Vector3 position, float delay)
	{
		yield return new WaitForSeconds(delay);
		RuntimeManager.PlayOneShotSafe(eventRef_containerHitFloor, position);
	}

	private Vector3 GetSlotPositionFromIndex(int xSlotIndex, int zSlotIndex)
	{
		// Out-of-range indexes yield Vector3.zero.
		if (!IsSlotIndexValid(xSlotIndex, zSlotIndex))
		{
			return Vector3.zero;
		}
		Vector3 right = clawArea.transform.right;
		Vector3 forward = clawArea.transform.forward;
		// The area's position is treated as the grid corner. The first slot centre is half a slot
		// along right and along forward from it, and each index adds whole slots. With slotSize 1,
		// slot (2,1) lies 2.5 along right and 1.5 along forward.
		Vector3 vector = clawArea.transform.position + right * (slotSize / 2f) + forward * (slotSize / 2f);
		Vector3 vector2 = right * (xSlotIndex * slotSize) + forward * (zSlotIndex * slotSize);
		return vector + vector2;
	}

	private ClawChallengeLiftableObject GetObjectInSlot(int xSlotIndex, int zSlotIndex)
	{
		Vector3 slotPositionFromIndex = GetSlotPositionFromIndex(xSlotIndex, zSlotIndex);
		// Searches a sphere of a third of a slot (0.33 for slotSize 1) on the obstruction layers.
		// It returns the first collider that belongs to a liftable object, or null if none does.
		Collider[] array = Physics.OverlapSphere(slotPositionFromIndex, slotSize / 3f, LayerMasks.MASK_Obstruction);
		foreach (Collider collider in array)
		{
			if (!(collider == null))
			{
				ClawChallengeLiftableObject componentInParent = collider.GetComponentInParent<ClawChallengeLiftableObject>();
				if (componentInParent != null)
				{
					return componentInParent;
				}
			}
		}
		return null;
	}

	private void SetErrorState(bool state)
	{
		// The error and ready labels always show opposite states.
		hasError = state;
		ui_errorText.SetActiveSafe(state);
		ui_readyText.SetActiveSafe(!state);
	}

	private void SetElectricityState(bool state)
	{
		hasElectricity = state;
		ui_electricityParent.SetActiveSafe(state);
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		switch (msg.Type)
		{
		case Messages.InteractableButtonPress:
		{
			Message_InteractableButtonPress message_InteractableButtonPress = msg as Message_InteractableButtonPress;
			buttonForwarder.HandleMessage(message_InteractableButtonPress);
			// Only presses marked successful go further. The host overwrites success with its own
			// result, while other peers queue the press for ordered replay in Update.
			if (message_InteractableButtonPress.success)
			{
				if (Raft_Network.IsHost)
				{
					message_InteractableButtonPress.success = ButtonPress(message_InteractableButtonPress.buttonIndex);
				}
				else
				{
					int queuedButtonIndex = message_InteractableButtonPress.buttonIndex;
					actionQueue.Enqueue(delegate
					{
						ButtonPress(queuedButtonIndex);
					});
				}
			}
			// Returns true for button messages whatever the outcome; other message types go to the
			// base class.
			return true;
		}
		default:
			return base.Deserialize(msg, remoteID);
		}
	}
}
