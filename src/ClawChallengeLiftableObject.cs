/*
 * Marks an object the claw can carry, holding its save index and recording its starting local
 * height for drops.
 */
using Steamworks;
using UnityEngine;

public class ClawChallengeLiftableObject : MonoBehaviour
{
	public int uniqueIndex;

	[HideInInspector]
	public float startLocalYPosition;

	private void Awake()
	{
		startLocalYPosition = base.transform.localPosition.y;
	}
}
