/*
 * Sets the animator's Crouch trigger whenever the linked trigger box reports a collider entering.
 */
using System;
using UnityEngine;

public class OlofDuckArrow : MonoBehaviour
{
	private void Awake()
	{
		this.triggerBoxEnter.OnTriggerAction += new Action<Collider>(this.OnTriggerAction);
	}

	private void OnTriggerAction(Collider collider)
	{
		this.animator.SetTrigger("Crouch");
	}

	[SerializeField]
	private TriggerBoxEnterAction triggerBoxEnter;

	[SerializeField]
	private Animator animator;
}
