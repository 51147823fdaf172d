using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using UnityEngine;

// Token: 0x020007D3 RID: 2003
public class Elevator : MonoBehaviour_ID_Network
{
	// Token: 0x17000441 RID: 1089
	// (get) Token: 0x060045C1 RID: 17857 RVA: 0x001E9F79 File Offset: 0x001E8179
	public int CurrentFloor
	{
		get
		{
			return this.currentFloorIndex;
		}
	}

	// Token: 0x17000442 RID: 1090
	// (get) Token: 0x060045C2 RID: 17858 RVA: 0x001E9F81 File Offset: 0x001E8181
	public int FloorCount
	{
		get
		{
			if (!this.floors.ContainsItems())
			{
				return 0;
			}
			return this.floors.Length;
		}
	}

	// Token: 0x060045C3 RID: 17859 RVA: 0x001E9F98 File Offset: 0x001E8198
	private void OnEnable()
	{
		this.OpenDoorAtCurrentFloor(false);
		this.DisplayCurrentFloorNumber();
	}

	// Token: 0x060045C4 RID: 17860 RVA: 0x001E9FA7 File Offset: 0x001E81A7
	private void Awake()
	{
		this.buttonForwarder = new InteractableButton_Network_Forwarder(base.GetComponentsInChildren<InteractableButton_Networked>(true));
	}

	// Token: 0x060045C5 RID: 17861 RVA: 0x001E9FBC File Offset: 0x001E81BC
	public void RestoreRGD(RGD_Elevator rgd)
	{
		if (rgd == null)
		{
			return;
		}
		if (rgd.CurrentFloor >= 0)
		{
			this.CloseAllDoors(false);
			this.TeleportElevatorToFloor(rgd.CurrentFloor);
			this.OpenDoorAtCurrentFloor(false);
			this.DisplayCurrentFloorNumber();
		}
	}

	// Token: 0x060045C6 RID: 17862 RVA: 0x001E9FF0 File Offset: 0x001E81F0
	private bool ButtonPress(int buttonIndex)
	{
		if (Raft_Network.IsHost)
		{
			if (!this.isFunctioning)
			{
				return false;
			}
			if (this.moveCoroutine != null)
			{
				return false;
			}
			if (this.currentFloorIndex == buttonIndex)
			{
				return false;
			}
			if (this.moving)
			{
				return false;
			}
			if (!this.IsFloorIndexValid(buttonIndex))
			{
				return false;
			}
		}
		else if (this.moveCoroutine != null)
		{
			base.StopCoroutine(this.moveCoroutine);
		}
		this.moveCoroutine = base.StartCoroutine(this.MoveToFloorCoroutine(buttonIndex, false));
		return true;
	}

	// Token: 0x060045C7 RID: 17863 RVA: 0x001EA068 File Offset: 0x001E8268
	private void CloseAllDoors(bool playSound)
	{
		if (this.floors.ContainsItems())
		{
			foreach (ElevatorFloor elevatorFloor in this.floors)
			{
				if (elevatorFloor != null)
				{
					elevatorFloor.SetDoorState(false);
				}
			}
		}
		if (this.insideDoor != null)
		{
			this.insideDoor.SetBool("Open", false);
		}
		if (playSound)
		{
			this.emitter_doorClose?.PlaySafe();
		}
	}

	// Token: 0x060045C8 RID: 17864 RVA: 0x001EA0DD File Offset: 0x001E82DD
	private IEnumerator MoveToFloorCoroutine(int floorIndex, bool instant)
	{
		ElevatorFloor floor = this.floors[this.currentFloorIndex];
		ElevatorFloor targetFloor = this.floors[floorIndex];
		this.CloseAllDoors(true);
		this.moving = true;
		this.emitter_running?.Play();
		bool goingUpwards = targetFloor.displayFloorNumber > floor.displayFloorNumber;
		int numberOfFloorsToMove = Mathf.Abs(targetFloor.displayFloorNumber - floor.displayFloorNumber);
		for (int i = 1; i < numberOfFloorsToMove + 1; i++)
		{
			if (!instant)
			{
				yield return new WaitForSeconds(this.timePerFloor);
			}
			this.DisplayFloorNumber(floor.displayFloorNumber + i * (goingUpwards ? 1 : -1));
		}
		this.TeleportPlayersToFloor(this.currentFloorIndex, floorIndex);
		this.TeleportItemsToFloor(this.currentFloorIndex, floorIndex);
		this.TeleportCarriables(this.currentFloorIndex, floorIndex);
		this.TeleportElevatorToFloor(floorIndex);
		this.moveCoroutine = null;
		if (!instant)
		{
			yield return new WaitForSeconds(this.timePerFloor / 2f);
		}
		this.OpenDoorAtCurrentFloor(true);
		this.moving = false;
		this.emitter_running?.Stop();
		yield break;
	}

	// Token: 0x060045C9 RID: 17865 RVA: 0x001EA0F9 File Offset: 0x001E82F9
	private Vector3 GetLocalFloorPosition(int floorIndex)
	{
		return base.transform.InverseTransformPoint(this.GetWorldFloorPosition(floorIndex));
	}

	// Token: 0x060045CA RID: 17866 RVA: 0x001EA112 File Offset: 0x001E8312
	private Vector3 GetWorldFloorPosition(int floorIndex)
	{
		if (this.IsFloorIndexValid(floorIndex))
		{
			return this.floors[floorIndex].teleportPoint.position;
		}
		return Vector3.zero;
	}

	// Token: 0x060045CB RID: 17867 RVA: 0x001EA138 File Offset: 0x001E8338
	private bool IsFloorIndexValid(int floorIndex)
	{
		return this.floors != null && floorIndex >= 0 && floorIndex < this.floors.Length;
	}

	// Token: 0x060045CC RID: 17868 RVA: 0x001EA154 File Offset: 0x001E8354
	private void DisplayCurrentFloorNumber()
	{
		if (this.IsFloorIndexValid(this.currentFloorIndex))
		{
			ElevatorFloor elevatorFloor = this.floors[this.currentFloorIndex];
			if (elevatorFloor != null)
			{
				this.DisplayFloorNumber(elevatorFloor.displayFloorNumber);
			}
		}
	}

	// Token: 0x060045CD RID: 17869 RVA: 0x001EA190 File Offset: 0x001E8390
	private void DisplayFloorNumber(int displayNumber)
	{
		if (this.floorDisplays == null)
		{
			this.floorDisplays = base.GetComponentsInChildren<ElevatorFloorDisplay>(true);
		}
		foreach (ElevatorFloorDisplay elevatorFloorDisplay in this.floorDisplays)
		{
			if (elevatorFloorDisplay != null)
			{
				elevatorFloorDisplay.SetFloorIndex(displayNumber);
			}
		}
	}

	// Token: 0x060045CE RID: 17870 RVA: 0x001EA1E0 File Offset: 0x001E83E0
	private void TeleportElevatorToFloor(int floorIndex)
	{
		Vector3 localFloorPosition = this.GetLocalFloorPosition(floorIndex);
		this.transformToMove.localPosition = localFloorPosition;
		this.currentFloorIndex = floorIndex;
	}

	// Token: 0x060045CF RID: 17871 RVA: 0x001EA208 File Offset: 0x001E8408
	private void TeleportPlayersToFloor(int startFloorIndex, int endFloorIndex)
	{
		Vector3 worldFloorPosition = this.GetWorldFloorPosition(startFloorIndex);
		Vector3 vector = this.GetWorldFloorPosition(endFloorIndex) - worldFloorPosition;
		List<Network_Player> list = new List<Network_Player>();
		foreach (Collider collider in this.floors[startFloorIndex].gizmoBox.GetOverlaps(true, LayerMasks.MASK_Players, 1f, QueryTriggerInteraction.UseGlobal))
		{
			Network_Player componentInParent = collider.GetComponentInParent<Network_Player>();
			if (componentInParent != null && !list.Contains(componentInParent) && componentInParent.transform.parent == null)
			{
				componentInParent.transform.position += vector;
				componentInParent.PersonController.SetNetworkPosition(componentInParent.transform.position);
				list.Add(componentInParent);
			}
		}
	}

	// Token: 0x060045D0 RID: 17872 RVA: 0x001EA2E0 File Offset: 0x001E84E0
	private void TeleportItemsToFloor(int startFloorIndex, int endFloorIndex)
	{
		Vector3 worldFloorPosition = this.GetWorldFloorPosition(startFloorIndex);
		Vector3 vector = this.GetWorldFloorPosition(endFloorIndex) - worldFloorPosition;
		Debug.DrawRay(worldFloorPosition, vector, Color.magenta, 20f);
		foreach (Collider collider in this.floors[startFloorIndex].gizmoBox.GetOverlaps(true, LayerMasks.MASK_DroppedItem, 1f, QueryTriggerInteraction.UseGlobal))
		{
			YieldHandler component = collider.GetComponent<YieldHandler>();
			if (component != null)
			{
				component.transform.position += vector;
			}
		}
	}

	// Token: 0x060045D1 RID: 17873 RVA: 0x001EA394 File Offset: 0x001E8594
	private void TeleportCarriables(int startFloorIndex, int endFloorIndex)
	{
		Vector3 worldFloorPosition = this.GetWorldFloorPosition(startFloorIndex);
		Vector3 vector = this.GetWorldFloorPosition(endFloorIndex) - worldFloorPosition;
		Debug.DrawRay(worldFloorPosition, vector, Color.magenta, 20f);
		foreach (Collider collider in this.floors[startFloorIndex].gizmoBox.GetOverlaps(true, LayerMasks.MASK_RaycastInteractable, 1f, QueryTriggerInteraction.UseGlobal))
		{
			Carry component = collider.GetComponent<Carry>();
			if (component != null && !component.IsBeingCarried)
			{
				component.transform.position += vector;
			}
		}
	}

	// Token: 0x060045D2 RID: 17874 RVA: 0x001EA44C File Offset: 0x001E864C
	private void OpenDoorAtCurrentFloor(bool playSound)
	{
		this.floors[this.CurrentFloor].SetDoorState(true);
		if (this.insideDoor != null)
		{
			this.insideDoor.SetBool("Open", true);
		}
		if (playSound)
		{
			this.emitter_doorOpen?.PlaySafe();
		}
	}

	// Token: 0x060045D3 RID: 17875 RVA: 0x001EA4A0 File Offset: 0x001E86A0
	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		if (msg.Type == Messages.InteractableButtonPress)
		{
			Message_InteractableButtonPress message_InteractableButtonPress = msg as Message_InteractableButtonPress;
			this.buttonForwarder.HandleMessage(message_InteractableButtonPress);
			if (message_InteractableButtonPress.success)
			{
				message_InteractableButtonPress.success = this.ButtonPress(message_InteractableButtonPress.buttonIndex);
			}
			return true;
		}
		return base.Deserialize(msg, remoteID);
	}

	// Token: 0x0400421B RID: 16923
	public bool isFunctioning = true;

	// Token: 0x0400421C RID: 16924
	[SerializeField]
	private float timePerFloor = 1f;

	// Token: 0x0400421D RID: 16925
	[SerializeField]
	private Transform transformToMove;

	// Token: 0x0400421E RID: 16926
	[SerializeField]
	private Animator insideDoor;

	// Token: 0x0400421F RID: 16927
	[SerializeField]
	private ElevatorFloor[] floors;

	// Token: 0x04004220 RID: 16928
	[SerializeField]
	private int currentFloorIndex;

	// Token: 0x04004221 RID: 16929
	[SerializeField]
	private bool moving;

	// Token: 0x04004222 RID: 16930
	[SerializeField]
	private StudioEventEmitterSustain emitter_running;

	// Token: 0x04004223 RID: 16931
	[SerializeField]
	private FMODUnity.StudioEventEmitter emitter_doorOpen;

	// Token: 0x04004224 RID: 16932
	[SerializeField]
	private FMODUnity.StudioEventEmitter emitter_doorClose;

	// Token: 0x04004225 RID: 16933
	private ElevatorFloorDisplay[] floorDisplays;

	// Token: 0x04004226 RID: 16934
	private Coroutine moveCoroutine;

	// Token: 0x04004227 RID: 16935
	private InteractableButton_Network_Forwarder buttonForwarder;
}
