using System.Collections.Generic;
using UnityEngine;

/*
 * The float, int and bool parameters of an Animator, kept while its object is disabled (Unity resets
 * an animator's parameters when the object is turned off). Triggers are not kept: a pending trigger
 * does not outlive the disable in Unity either. Filled by SaveAnimatorParameters and given back by
 * LoadAnimatorParameters (ExtensionMethods), see AI_StateMachine_Animal.OnDisable/OnEnable.
 */
public class AnimatorStorage
{
	private struct StoredParameter
	{
		public int nameHash;
		public AnimatorControllerParameterType type;
		public float floatValue;
		public int intValue;
		public bool boolValue;
	}

	private readonly List<StoredParameter> parameters = new List<StoredParameter>();

	public AnimatorStorage(Animator animator)
	{
		foreach (AnimatorControllerParameter parameter in animator.parameters)
		{
			StoredParameter stored = new StoredParameter { nameHash = parameter.nameHash, type = parameter.type };
			switch (parameter.type)
			{
				case AnimatorControllerParameterType.Float:
					stored.floatValue = animator.GetFloat(parameter.nameHash);
					break;
				case AnimatorControllerParameterType.Int:
					stored.intValue = animator.GetInteger(parameter.nameHash);
					break;
				case AnimatorControllerParameterType.Bool:
					stored.boolValue = animator.GetBool(parameter.nameHash);
					break;
				default:
					continue;
			}
			parameters.Add(stored);
		}
	}

	public void ApplyTo(Animator animator)
	{
		foreach (StoredParameter stored in parameters)
		{
			switch (stored.type)
			{
				case AnimatorControllerParameterType.Float:
					animator.SetFloat(stored.nameHash, stored.floatValue);
					break;
				case AnimatorControllerParameterType.Int:
					animator.SetInteger(stored.nameHash, stored.intValue);
					break;
				case AnimatorControllerParameterType.Bool:
					animator.SetBool(stored.nameHash, stored.boolValue);
					break;
			}
		}
	}
}
