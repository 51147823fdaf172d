/*
 * Marks every listed jellyfish as scared while this component is enabled and clears the flag when
 * it is disabled, so whatever enables or disables the box decides when the fish retreat; null
 * entries are skipped.
 */
using System.Collections.Generic;
using UnityEngine;

public class JellyFishScareBox : MonoBehaviour
{
	[SerializeField]
	private List<JellyFish> jellyFishes = new List<JellyFish>();

	private void OnEnable()
	{
		SetJellyFishScared(scared: true);
	}

	private void OnDisable()
	{
		SetJellyFishScared(scared: false);
	}

	private void OnDrawGizmos()
	{
		if (jellyFishes == null)
		{
			return;
		}
		foreach (JellyFish jellyFish in jellyFishes)
		{
			if (!(jellyFish == null))
			{
				Gizmos.DrawLine(base.transform.position, jellyFish.transform.position);
			}
		}
	}

	private void SetJellyFishScared(bool scared)
	{
		if (jellyFishes == null)
		{
			return;
		}
		foreach (JellyFish jellyFish in jellyFishes)
		{
			if (!(jellyFish == null))
			{
				jellyFish.scared = scared;
			}
		}
	}
}
