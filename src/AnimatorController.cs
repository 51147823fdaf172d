using System;
using System.Collections.Generic;
using UnityEngine;

/*
 * The game's wrapper over a creature's or NPC's Animator (not Unity's editor class of that name).
 * States set parameters through it; the triggers it fires are collected so the host can send them to
 * the other players (AI_NetworkBehaviour_Animal.CheckSendAnimationTriggers -> GetTriggers), and
 * animation events on the clips (AnimationString) are raised as OnAnimationEvent.
 */
public class AnimatorController : MonoBehaviour
{
	public Animator animator;

	public event Action<string> OnAnimationEvent;

	// Trigger names fired since the last GetTriggers; a trigger set twice before then fires once.
	private readonly List<string> firedTriggers = new List<string>();

	public bool hasSpeedParameter
	{
		get
		{
			if (animator == null)
			{
				return false;
			}
			foreach (AnimatorControllerParameter parameter in animator.parameters)
			{
				if (parameter.name == "Speed")
				{
					return true;
				}
			}
			return false;
		}
	}

	private void Awake()
	{
		if (animator == null)
		{
			animator = GetComponentInChildren<Animator>();
		}
	}

	public void SetBool(string parameterName, bool value)
	{
		animator.SetBool(parameterName, value);
	}

	public void SetFloat(string parameterName, float value)
	{
		animator.SetFloat(parameterName, value);
	}

	public void SetInt(string parameterName, int value)
	{
		animator.SetInteger(parameterName, value);
	}

	public void SetTrigger(string parameterName)
	{
		animator.SetTrigger(parameterName);
		if (!firedTriggers.Contains(parameterName))
		{
			firedTriggers.Add(parameterName);
		}
	}

	public bool GetBool(string parameterName)
	{
		return animator.GetBool(parameterName);
	}

	public float GetFloat(string parameterName)
	{
		return animator.GetFloat(parameterName);
	}

	public int GetInt(string parameterName)
	{
		return animator.GetInteger(parameterName);
	}

	// The triggers fired since the last call; the list starts over.
	public string[] GetTriggers()
	{
		string[] triggers = firedTriggers.ToArray();
		firedTriggers.Clear();
		return triggers;
	}

	// Turns the animator off (a ragdoll takes over the pose) or back on.
	public void SetAnimatorState(bool active)
	{
		animator.enabled = active;
	}

	// Called by the animation events on the clips.
	public void AnimationString(string eventName)
	{
		OnAnimationEvent?.Invoke(eventName);
	}
}
