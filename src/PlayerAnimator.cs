/*
 * Drives a player's Animator from enum values, network messages and a per-frame smoothing step.
 * Each animation enum name is split on underscores to pick an item index, a named trigger or a
 * full-body index. Velocity is never written straight to the Animator: SetAnimVelocity and
 * SetNetworkProperties set a target, and Update eases towards it each frame. When SetAnimation
 * sets the Triggering flag, Update clears it through StopTriggering once it has stayed on for
 * maxTriggerTime seconds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PlayerAnimator : MonoBehaviour
{
	[HideInInspector]
	public List<string> networkAnimTriggers = new List<string>();
	[SerializeField, Range(0f, 15f)]
	private float networkVelocityLerpSpeed = 9f;
	public Action<string> OnAnimationEvent;
	public Action<Message_Player_Update> Action_OnDeSerializeNetworkProperties;
	public Animator anim;
	public RuntimeAnimatorController fpController;
	[HideInInspector]
	public int selectedIndex;
	[HideInInspector]
	public Vector4 animVelocity;
	[HideInInspector]
	public Vector4 animTargetVelocity;
	[SerializeField]
	private float maxTriggerTime = 3f;
	/// <summary>
	/// Seconds the Triggering bool has stayed true; it goes back to 0 whenever the bool is false.
	/// </summary>
	private float triggeringTimer;

	private void Awake()
	{
		// Because the timer starts at the maximum, a Triggering flag that is already set on the
		// first counted frame is stopped at once.
		triggeringTimer = maxTriggerTime;
	}

	private void Update()
	{
		animVelocity = Vector4.Lerp(animVelocity, animTargetVelocity, Time.deltaTime * networkVelocityLerpSpeed);
		anim.SetFloat("VelocityX", animVelocity.x);
		anim.SetFloat("VelocityY", animVelocity.y);
		anim.SetFloat("VelocityZ", animVelocity.z);
		anim.SetFloat("VelocityW", animVelocity.w);
		// After maxTriggerTime seconds of Triggering, StopTriggering clears the flag along with
		// its pending triggers.
		if (anim.GetBool("Triggering"))
		{
			triggeringTimer += Time.deltaTime;
			if (triggeringTimer >= maxTriggerTime)
			{
				StopTriggering();
				triggeringTimer = 0f;
			}
		}
		else
		{
			triggeringTimer = 0f;
		}
	}

	public void SetAnimation(PlayerFullBodyAnimation animation)
	{
		// An enum name such as X_2 gives index 2; if the second part isn't a number, TryParse
		// leaves 0.
		string[] animationComponents = animation.ToString().Split('_');
		if (animationComponents.Length < 2)
		{
			return;
		}
		int.TryParse(animationComponents[1], out int animIndex);
		anim.SetInteger("FullBodyIndex", animIndex);
	}

	public void SetAnimation(PlayerAnimation animation, bool triggering = false)
	{
		// Index_3_Name selects item 3 and Trigger_Name fires the trigger Name; any other shape
		// does nothing.
		string[] animationComponents = animation.ToString().Split('_');
		if (animationComponents.Length == 0)
		{
			return;
		}
		string animationType = animationComponents[0];
		if (animationType == "Index" && animationComponents.Length == 3)
		{
			// int.Parse throws if the middle part isn't numeric.
			int index = int.Parse(animationComponents[1]);
			// This overload never forces the switch, so selecting the current index again is
			// ignored.
			SetAnimationIndex(index, false);
		}
		else if (animationType == "Trigger" && animationComponents.Length == 2)
		{
			string trigger = animationComponents[1];
			anim.SetTrigger(trigger);
			if (!networkAnimTriggers.Contains(trigger))
			{
				networkAnimTriggers.Add(trigger);
			}
			// This can only turn Triggering on; passing false leaves a flag that is already set
			// alone.
			if (triggering)
			{
				anim.SetBool("Triggering", triggering);
			}
		}
	}

	/// <summary>
	/// Parses the same way as the two-argument overload, but lets the caller decide whether an
	/// unchanged index still fires Switch again.
	/// </summary>
	public void SetAnimation(PlayerAnimation animation, bool overrideIndex, bool triggering)
	{
		string[] animationComponents = animation.ToString().Split('_');
		if (animationComponents.Length == 0)
		{
			return;
		}
		string animationType = animationComponents[0];
		if (animationType == "Index" && animationComponents.Length == 3)
		{
			int index = int.Parse(animationComponents[1]);
			SetAnimationIndex(index, overrideIndex);
		}
		else if (animationType == "Trigger" && animationComponents.Length == 2)
		{
			string trigger = animationComponents[1];
			anim.SetTrigger(trigger);
			if (!networkAnimTriggers.Contains(trigger))
			{
				networkAnimTriggers.Add(trigger);
			}
			if (triggering)
			{
				anim.SetBool("Triggering", triggering);
			}
		}
	}

	/// <summary>
	/// Fires Switch for the current index every time, with no check.
	/// </summary>
	public void ReselectAnimation()
	{
		anim.SetInteger("ItemID", selectedIndex);
		anim.SetTrigger("Switch");
	}

	public void SetAnimationIndex(int index, bool overrideIndex)
	{
		// Skips firing Switch again when the item hasn't changed; overrideIndex bypasses this
		// check.
		if (!overrideIndex && selectedIndex == index)
		{
			return;
		}
		selectedIndex = index;
		anim.SetInteger("ItemID", selectedIndex);
		anim.SetTrigger("Switch");
	}

	/// <summary>
	/// Compares the enum's numeric suffix with the Animator's FullBodyIndex; a name with no second
	/// part never matches.
	/// </summary>
	public bool IsInFullBodyAnimation(PlayerFullBodyAnimation animation)
	{
		string[] animationComponents = animation.ToString().Split('_');
		if (animationComponents.Length < 2)
		{
			return false;
		}
		int.TryParse(animationComponents[1], out int animIndex);
		return anim.GetInteger("FullBodyIndex") == animIndex;
	}

	public void SetNetworkProperties(Message_Player_Update msg)
	{
		// Velocity goes to the target rather than to the Animator, so Update smooths the jump
		// between updates.
		Vector4 animVelocity = msg.AnimationVelocity;
		SetAnimVelocity(animVelocity);
		anim.SetBool("ItemHit", msg.Anim_ItemHit);
		anim.SetBool("HookThrow", msg.Anim_HookThrow);
		anim.SetBool("HookInHand", msg.Anim_HookInHand);
		anim.SetBool("Crouching", msg.Anim_Crouching);
		anim.SetBool("HasAmmo", msg.Anim_HasAmmo);
		anim.SetInteger("FullBodyIndex", msg.Anim_FullBodyIndex);

		foreach (string trigger in msg.anim_triggers)
		{
			anim.SetTrigger(trigger);
		}

		// Listeners run only after every animator value from the message has been applied.
		if(Action_OnDeSerializeNetworkProperties != null) Action_OnDeSerializeNetworkProperties(msg);
	}

	public void SetAnimVelocity(Vector4 velocity)
	{
		animTargetVelocity = velocity;
	}

	public void StopTriggering()
	{
		// Resetting these triggers stops any that were set but not yet consumed from firing later.
		anim.SetBool("Triggering", false);
		anim.ResetTrigger("PointPlace");
		anim.ResetTrigger("Plant");
		anim.ResetTrigger("ItemHitTrigger");
	}

	public void AnimationString(string parameter)
	{
		if(OnAnimationEvent != null) OnAnimationEvent(parameter);
	}
}
