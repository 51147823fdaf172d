/*
 * The frequent state update of one player, sent unreliably: position (local to the raft's pivot
 * while standing on the raft), yaw and pitch, controller state and the animator values remote
 * copies mirror. Building it hands over the animation triggers fired and the landing seen since
 * the last update, and clears them on the player.
 */
using System;
using UnityEngine;

[Serializable]
public class Message_Player_Update : Message_NetworkBehaviour
{
	private float px, py, pz;
	private float vx, vy, vz, vw;

	public float RotationX;
	public float RotationY;
	public bool ControllerIsGrounded;
	public ControllerType ControllerType;
	public bool RaftAsParent;
	public string[] anim_triggers;
	public bool Anim_JustLanded;
	public bool Anim_Crouching;
	public bool Anim_ItemHit;
	public bool Anim_HookThrow;
	public bool Anim_HookInHand;
	public bool Anim_HasAmmo;
	public int Anim_FullBodyIndex;

	public Vector3 Position
	{
		get { return new Vector3(px, py, pz); }
		set
		{
			px = value.x;
			py = value.y;
			pz = value.z;
		}
	}

	public Vector4 AnimationVelocity
	{
		get { return new Vector4(vx, vy, vz, vw); }
		set
		{
			vx = value.x;
			vy = value.y;
			vz = value.z;
			vw = value.w;
		}
	}

	public Message_Player_Update(Messages type, MonoBehaviour_Network behaviour, Network_Player player) : base(type, behaviour)
	{
		PersonController controller = player.PersonController;
		RaftAsParent = controller.HasRaftAsParent;
		Position = RaftAsParent ? player.transform.localPosition : player.transform.position;
		RotationY = player.transform.eulerAngles.y;
		RotationX = player.playerPivot != null ? player.playerPivot.eulerAngles.x : 0f;
		ControllerIsGrounded = controller.IsGrounded;
		ControllerType = controller.controllerType;
		Anim_JustLanded = controller.justLanded;
		controller.justLanded = false;
		Anim_Crouching = controller.crouching;

		PlayerAnimator animator = player.Animator;
		AnimationVelocity = animator.animTargetVelocity;
		anim_triggers = animator.networkAnimTriggers.ToArray();
		animator.networkAnimTriggers.Clear();
		Anim_ItemHit = animator.anim.GetBool("ItemHit");
		Anim_HookThrow = animator.anim.GetBool("HookThrow");
		Anim_HookInHand = animator.anim.GetBool("HookInHand");
		Anim_HasAmmo = animator.anim.GetBool("HasAmmo");
		Anim_FullBodyIndex = animator.anim.GetInteger("FullBodyIndex");
	}
}
