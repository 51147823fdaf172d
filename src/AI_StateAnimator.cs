/*
 * Sets Animator parameters when a particular AI state is entered or left. AI_StateAnimator sits
 * next to an AI_State and subscribes in Awake to its machine's enter and exit events. When an
 * event concerns its own state, it writes each matching AnimatorPropertySetting to the machine's
 * AnimatorController, easing float values over frames when asked. AnimatorPropertySetting_Legit
 * holds the same data without an event type and applies itself straight to an Animator, running
 * its float easing on CoroutineManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AnimatorPropertySetting
{
	public AnimatorPropertyType propertyType;
	public AIStateEvent eventType;
	public string parameterName;
	public int intValue;
	public float floatValue;
	public bool lerp;
	public float lerpSpeed;
	public bool boolValue;

	public bool IsFloatType() => propertyType == AnimatorPropertyType.Float;
	public bool IsBoolType() => propertyType == AnimatorPropertyType.Bool;
	public bool IsIntType() => propertyType == AnimatorPropertyType.Int;
}

[Serializable]
public class AnimatorPropertySetting_Legit
{
	public AnimatorPropertyType propertyType;
	public string parameterName;
	public int intValue;
	public float floatValue;
	public bool lerp;
	public float lerpSpeed;
	public bool boolValue;

	/// <summary>
	/// Last easing started by ApplyDataToAnimator, kept so a repeated apply can stop it before
	/// starting another.
	/// </summary>
	public Coroutine lerpRoutine;

	public bool IsFloatType() => propertyType == AnimatorPropertyType.Float;
	public bool IsBoolType() => propertyType == AnimatorPropertyType.Bool;
	public bool IsIntType() => propertyType == AnimatorPropertyType.Int;

	public IEnumerator LerpFloat(Animator anim, string parameterName, float newValue, float lerpSpeed)
	{
		float currentValue = anim.GetFloat(parameterName);
		float diff = 1f;

		while (diff > 0.05f)
		{
			currentValue = Mathf.Lerp(currentValue, newValue, Time.deltaTime * lerpSpeed);
			anim.SetFloat(parameterName, currentValue);
			diff = Mathf.Abs(currentValue - newValue);
			yield return null;
		}

		anim.SetFloat(parameterName, newValue);
	}

	public void ApplyDataToAnimator(Animator anim, Coroutine lerpRoutineRef)
	{
		switch(propertyType)
		{
			case AnimatorPropertyType.Float:
				if (lerp)
				{
					// Both the routine passed in and the one this setting stored are stopped, so a
					// repeated apply replaces the running easing instead of racing it.
					if (lerpRoutineRef != null)
					{
						CoroutineManager.Singleton.StopCoroutine(lerpRoutineRef);
						lerpRoutineRef = null;
					}

					if (lerpRoutine != null)
					{
						CoroutineManager.Singleton.StopCoroutine(lerpRoutine);
						lerpRoutine = null;
					}

					lerpRoutineRef = CoroutineManager.Singleton.AddCoroutine(LerpFloat(anim, parameterName, floatValue, lerpSpeed));
					lerpRoutine = lerpRoutineRef;
				}
				else
				{
					anim.SetFloat(parameterName, floatValue);
				}
				break;

			case AnimatorPropertyType.Bool:
				anim.SetBool(parameterName, boolValue);
				break;

			case AnimatorPropertyType.Trigger:
				anim.SetTrigger(parameterName);
				break;

			case AnimatorPropertyType.Int:
				anim.SetInteger(parameterName, intValue);
				break;
		}
	}
}

public class AI_StateAnimator : MonoBehaviour
{
	[SerializeField]
	private AnimatorPropertySetting[] animatorPropertySettings;

	private AI_StateMachine stateMachine;

	private AI_State state;
	
	private AnimatorController animatorController;

	private bool initialized;


	private void Awake()
	{
		state = GetComponent<AI_State>();
		stateMachine = GetComponentInParent<AI_StateMachine>();
		animatorController = stateMachine.GetComponentInChildren<AnimatorController>();

		// Subscribes only when both the sibling state and a parent machine exist; initialized
		// records that, so OnDestroy unsubscribes only what was subscribed.
		if (state != null && stateMachine != null)
		{
			stateMachine.OnEnterState += OnEnterState;
			stateMachine.OnExitState += OnExitState;

			initialized = true;
		}
	}


	private void OnDestroy()
	{
		if (initialized && stateMachine != null)
		{
			stateMachine.OnEnterState -= OnEnterState;
			stateMachine.OnExitState -= OnExitState;
		}
	}


	private void OnEnterState(AI_State newState)
	{
		if (newState == state)
		{
			ApplyAnimationSettings(AIStateEvent.EnterState);
		}
	}


	/// <summary>
	/// The argument is the state being left; only this component's own state triggers the exit
	/// settings.
	/// </summary>
	private void OnExitState(AI_State newState)
	{
		if (newState == state)
		{
			ApplyAnimationSettings(AIStateEvent.ExitState);
		}
	}


	private void ApplyAnimationSettings(AIStateEvent eventType)
	{
		if (animatorController == null || 
			animatorPropertySettings == null || 
			animatorPropertySettings.Length == 0)
		{
			return;
		}

		// Cancels easings this component started earlier, so an exit setting is not overwritten by
		// an enter easing still running, and the reverse.
		StopAllCoroutines();

		foreach (AnimatorPropertySetting setting in animatorPropertySettings)
		{
			if (setting.eventType == eventType)
			{
				switch (setting.propertyType)
				{
					case AnimatorPropertyType.Int:
						animatorController.SetInt(setting.parameterName, setting.intValue);
						break;

					case AnimatorPropertyType.Float:
						// StartCoroutine cannot run on an inactive object, so the value is set
						// immediately instead.
						if (setting.lerp && gameObject.activeInHierarchy)
						{
							StartCoroutine(LerpFloat(setting.parameterName, setting.floatValue, setting.lerpSpeed));
						}
						else
						{
							animatorController.SetFloat(setting.parameterName, setting.floatValue);
						}
						break;

					case AnimatorPropertyType.Bool:
						animatorController.SetBool(setting.parameterName, setting.boolValue);
						break;

					case AnimatorPropertyType.Trigger:
						animatorController.SetTrigger(setting.parameterName);
						break;
				}
			}
		}
	}


	private IEnumerator LerpFloat(string parameterName, float newValue, float lerpSpeed)
	{
		float currentValue = animatorController.GetFloat(parameterName);
		float diff = 1f;

		// Each frame moves a fixed fraction of the remaining gap, then snaps to the target once
		// within 0.05. Example: from 0 to 1 with lerpSpeed 5 at 0.02 s frames, the fraction is
		// 0.1, giving 0.1, 0.19, 0.271 and so on. A product above 1 is clamped by Mathf.Lerp and
		// finishes in one frame.
		while (diff > 0.05f)
		{
			currentValue = Mathf.Lerp(currentValue, newValue, Time.deltaTime * lerpSpeed);
			animatorController.SetFloat(parameterName, currentValue);
			diff = Mathf.Abs(currentValue - newValue);
			yield return null;
		}

		animatorController.SetFloat(parameterName, newValue);
	}
}
