/*
 * The wheel keeps a target Z angle. Each frame its model lerps toward that angle, the small cog
 * turns the opposite way, and an attached rudder copies the angle. While the local player aims at
 * a placed wheel and holds Rotate, mouse X deltas go to the host, which clamps them into the
 * target and broadcasts the result; clients set the broadcast value directly. Placement registers
 * the wheel with the network and velocity managers and builds its rudder pipes. Destruction undoes
 * those registrations and unlocks mouse look.
 */
using System;
using Steamworks;
using UnityEngine;

public class SteeringWheel : MonoBehaviour_ID_Network, IRaycastable
{
	public float SteeringRotation
	{
		get
		{
			// Rotate and RestoreWheel keep the target within plus or minus maxRotationAngle; that
			// range and -1..1 are passed to Helper.MapValue with the target.
			return Helper.MapValue(-this.maxRotationAngle, this.maxRotationAngle, this.targetLocalEulerZ, -1f, 1f);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Unlocks mouse look so a wheel destroyed during a turn does not leave the player's view
		// locked.
		if (this.localPlayer != null && this.localPlayer.PlayerScript != null)
		{
			this.localPlayer.PlayerScript.SetLockMouseLook(false);
		}
		NetworkIDManager.RemoveNetworkID(this);
		RaftVelocityManager.RemoveSteeringWheel(this);
	}

	public void OnValidate()
	{
		if (this.rudderAttachment == null)
		{
			this.rudderAttachment = base.GetComponent<SteeringWheelRudderAttachment>();
		}
	}

	private void Update()
	{
		Vector3 localEulerAngles = this.rotationTransform.localEulerAngles;
		// Converts Unity's 0..360 euler Z to a signed angle, for example 350 becomes -10.
		float num = (localEulerAngles.z > 180f) ? (-(360f - localEulerAngles.z)) : localEulerAngles.z;
		float num2 = Mathf.Abs(this.targetLocalEulerZ - num);
		// When Rotate is not held, the wheel is within 1 degree of its target and inside the dead
		// zone, the target recenters; for example, target 8 with dead zone 10 snaps back to 0.
		if (!MyInput.GetButton("Rotate") && num2 < 1f && num > -this.deadZoneAngle && num < this.deadZoneAngle)
		{
			this.targetLocalEulerZ = 0f;
		}
		// LerpAngle takes the short way across the 0/360 wrap.
		localEulerAngles.z = Mathf.LerpAngle(localEulerAngles.z, this.targetLocalEulerZ, Time.deltaTime * this.steeringWheelLerpSpeed);
		this.rotationTransform.localEulerAngles = localEulerAngles;
		// The cog gets the negated Z, so it counter-rotates.
		this.smallerWheelCog.localEulerAngles = new Vector3(localEulerAngles.x, localEulerAngles.y, -localEulerAngles.z);
		if (this.rudderRotator != null)
		{
			this.rudderRotator.RotateRudder(localEulerAngles);
		}
	}

	public void OnIsRayed()
	{
		// Before OnBlockPlaced no prompt is shown and no input is read.
		if (!this.hasBeenPlaced)
		{
			return;
		}
		this.isDisplayingText = true;
		this.displayText.ShowText(Helper.GetTerm("Game/RotateSmooth2", false), MyInput.Keybinds["Rotate"].MainKey, 0, 0, true);
		bool button = MyInput.GetButton("Rotate");
		bool buttonUp = MyInput.GetButtonUp("Rotate");
		// Mouse look is locked on press so mouse X turns the wheel; on release the look target is
		// synced to the current rotation before unlocking.
		if (MyInput.GetButtonDown("Rotate"))
		{
			this.localPlayer.PlayerScript.SetLockMouseLook(true);
		}
		if (buttonUp)
		{
			this.localPlayer.PlayerScript.mouseLookXScript.SetTargetRotXToCurrentRotation();
			this.localPlayer.PlayerScript.SetLockMouseLook(false);
		}
		if (button)
		{
			// The mouse delta is used as degrees: the host applies it directly, and a client sends
			// it to the host and waits for the broadcast target.
			float axis = Input.GetAxis("Mouse X");
			Message_SteeringWheel_Rotate message_SteeringWheel_Rotate = new Message_SteeringWheel_Rotate(Messages.SteeringWheelRotate, this.network.NetworkIDManager, ObjectIndex, axis);
			if (Raft_Network.IsHost)
			{
				this.Rotate(axis);
				return;
			}
			this.network.SendP2P(this.network.HostID, message_SteeringWheel_Rotate, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}

	public void OnRayEnter()
	{
	}

	public void OnRayExit()
	{
		if (this.isDisplayingText)
		{
			this.displayText.HideDisplayTexts();
			this.isDisplayingText = false;
		}
		// Mouse look is unlocked on exit whether or not it was locked.
		this.localPlayer.PlayerScript.SetLockMouseLook(false);
	}

	private void OnBlockPlaced()
	{
		this.hasBeenPlaced = true;
		NetworkIDManager.AddNetworkID(this);
		this.network = ComponentManager<Raft_Network>.Value;
		this.localPlayer = ComponentManager<Network_Player>.Value;
		this.displayText = ComponentManager<DisplayTextManager>.Value;
		RaftVelocityManager.AddSteeringWheel(this);
		// Rudder pipes are built from the wheel's local height at placement time.
		this.rudderAttachment.BuildRudderPipesAttachment(this);
	}

	private void Rotate(float degree)
	{
		// Accumulates and clamps, so target 75 plus 10 with max 80 gives 80.
		this.targetLocalEulerZ = Mathf.Clamp(this.targetLocalEulerZ + degree, -this.maxRotationAngle, this.maxRotationAngle);
		if (Raft_Network.IsHost)
		{
			// The host broadcasts the absolute target, not the delta, so clients overwrite it
			// rather than add to it.
			Message_SteeringWheel_Rotate msg = new Message_SteeringWheel_Rotate(Messages.SteeringWheelRotate, this.network.NetworkIDManager, ObjectIndex, this.targetLocalEulerZ);
			this.network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}

	public override RGD Serialize_Save()
	{
		return new RGD_SteeringWheel(RGDType.Block_SteeringWheel, this);
	}

	public void RestoreWheel(RGD_SteeringWheel rgdWheel)
	{
		// The saved rotation is clamped into the allowed range.
		this.targetLocalEulerZ = Mathf.Clamp(rgdWheel.currentRotation, -this.maxRotationAngle, this.maxRotationAngle);
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		if (msg.Type == Messages.SteeringWheelRotate)
		{
			Message_SteeringWheel_Rotate message_SteeringWheel_Rotate = msg as Message_SteeringWheel_Rotate;
			// The host treats the incoming value as a delta to add; clients treat it as the
			// absolute target.
			if (Raft_Network.IsHost)
			{
				this.Rotate(message_SteeringWheel_Rotate.rotationDegree);
			}
			else
			{
				this.targetLocalEulerZ = message_SteeringWheel_Rotate.rotationDegree;
			}
			return false;
		}
		return base.Deserialize(msg, remoteID);
	}

	public SteeringWheelRudderAttachment rudderAttachment;

	public BoxCollider rudderPipeCollider;

	public Transform smallerWheelCog;

	/// <summary>
	/// Assigned by SteeringWheelRudderAttachment.BuildRudder and null until a rudder is built,
	/// which is why Update checks it.
	/// </summary>
	[HideInInspector]
	public SteeringWheelRudderRotator rudderRotator;

	[SerializeField]
	private Transform rotationTransform;

	[SerializeField]
	private float deadZoneAngle = 10f;

	[SerializeField]
	private float maxRotationAngle = 80f;

	[SerializeField]
	private float steeringWheelLerpSpeed = 2f;

	/// <summary>
	/// Signed target Z in degrees that Update animates toward.
	/// </summary>
	public float targetLocalEulerZ;

	private Raft_Network network;

	private DisplayTextManager displayText;

	private Network_Player localPlayer;

	private bool hasBeenPlaced;

	private bool isDisplayingText;
}
