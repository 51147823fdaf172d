using System.Collections.Generic;
using UnityEngine;

/*
 * The float, int and bool parameters of an Animator, kept while its object is disabled (Unity resets
 * an animator's parameters when the object is turned off). Triggers are not kept: a pending trigger
 * does not outlive the disable in Unity either. SaveAnimatorParameters (ExtensionMethods) makes one
 * with new AnimatorStorage(animator), LoadAnimatorParameters gives it back with ApplyTo(animator);
 * see AI_StateMachine_Animal.OnDisable/OnEnable. An empty (default) storage gives back nothing.
 */
public struct AnimatorStorage
{
	private struct StoredParameter
	{
		public int nameHash;
		public AnimatorControllerParameterType type;
		public float floatValue;
		public int intValue;
		public bool boolValue;
	}

	private StoredParameter[] parameters;

	public AnimatorStorage(Animator animator)
	{
		List<StoredParameter> stored = new List<StoredParameter>();
		foreach (AnimatorControllerParameter parameter in animator.parameters)
		{
			switch (parameter.type)
			{
				case AnimatorControllerParameterType.Float:
					stored.Add(new StoredParameter { nameHash = parameter.nameHash, type = parameter.type, floatValue = animator.GetFloat(parameter.nameHash) });
					break;
				case AnimatorControllerParameterType.Int:
					stored.Add(new StoredParameter { nameHash = parameter.nameHash, type = parameter.type, intValue = animator.GetInteger(parameter.nameHash) });
					break;
				case AnimatorControllerParameterType.Bool:
					stored.Add(new StoredParameter { nameHash = parameter.nameHash, type = parameter.type, boolValue = animator.GetBool(parameter.nameHash) });
					break;
			}
		}
		parameters = stored.ToArray();
	}

	public void ApplyTo(Animator animator)
	{
		if (parameters == null)
		{
			return;
		}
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
