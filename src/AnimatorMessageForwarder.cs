using System;
using UnityEngine;

/*
 * Sits beside an Animator and passes its animation events (AnimatorMessage) on to a script elsewhere
 * in the hierarchy, which listens to OnAnimatorMessage (NPC footsteps, lockers, the recycler, ...).
 */
public class AnimatorMessageForwarder : MonoBehaviour
{
	public event Action<string> OnAnimatorMessage;

	// Called by the animation events on the clips.
	public void AnimatorMessage(string message)
	{
		OnAnimatorMessage?.Invoke(message);
	}
}
