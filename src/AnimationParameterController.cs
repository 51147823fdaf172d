using System;
using UnityEngine;

namespace Pomp.Animation
{
	/*
	 * Maps the game's movement values onto animator parameters: each AnimationParamData names the
	 * animator parameter that a value (ID) drives. AI_Movement.SetMovementSpeed applies MOVEMENT.
	 */
	public class AnimationParameterController : MonoBehaviour
	{
		[Serializable]
		public class AnimationParamData
		{
			public enum ID
			{
				MOVEMENT
			}

			public ID id;
			public string parameterName;
		}

		[SerializeField] private Animator animator;
		[SerializeField] private AnimationParamData[] parameters;

		private void Awake()
		{
			if (animator == null)
			{
				animator = GetComponentInChildren<Animator>();
			}
		}

		public void ApplyParameter(AnimationParamData.ID id, float value)
		{
			foreach (AnimationParamData data in parameters)
			{
				if (data.id == id)
				{
					animator.SetFloat(data.parameterName, value);
				}
			}
		}
	}
}
