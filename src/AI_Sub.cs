/*
 * Steers an object along a looping path of offsets around a followed transform. The shared water
 * time, shifted by a random per-instance phase, picks a point between two array entries, which
 * becomes the world target. The object moves forward at a speed and turn rate read from curves of
 * its distance to that target. It also unparents itself, follows world shifts, and destroys itself
 * once the followed transform is gone.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class AI_Sub : MonoBehaviour
{
	[SerializeField] private Transform transformToFollow;


	[SerializeField] private Vector3[] offsetArray;
	[SerializeField] private AnimationCurve moveSpeed;
	[SerializeField] private AnimationCurve rotateSpeed;

	[SerializeField] private float totalArrayTime = 1f;

	[SerializeField] private bool clampY;
	[SerializeField] private float clampedYPos = -1f;



	private float offsetTime = 0f;
	private Vector3 localOffset = Vector3.back;
	private Vector3 targetPosition;

	
	private static Network_Water water;


	private void Start()
	{
		if (water == null)
		{
			water = ComponentManager<Network_Water>.Value;
		}
		

		transform.SetParent(null);
		// The random phase keeps several followers on the same path out of step.
		offsetTime = Random.Range(0f, totalArrayTime);
		WorldShiftManager.OnWorldShift += OnWorldShift;
	}

	private void Update()
	{
		if (transformToFollow == null)
		{
			Destroy(gameObject);
			return;
		}

		if (water == null || transformToFollow == null) { return; }

		// Example: with totalArrayTime 1 and offsetTime 0.3, a water time of 2.5 gives 2.8 % 1 =
		// 0.8.
		float normalizedWaterTime = (water.WaterTime + offsetTime) % totalArrayTime;
		UpdateTargetPositionToCorrectOffset(normalizedWaterTime);

		float distanceToTarget = Vector3.Distance(transform.position, targetPosition);
		float currentSpeed = moveSpeed.Evaluate(distanceToTarget);
		float currentRotateSpeed = rotateSpeed.Evaluate(distanceToTarget);
		
		transform.position += transform.forward * currentSpeed * Time.deltaTime;
		transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(targetPosition - transform.position, Vector3.up), currentRotateSpeed * Time.deltaTime);
	}

	private void OnDestroy()
	{
		WorldShiftManager.OnWorldShift -= OnWorldShift;
	}

	private void OnWorldShift(Vector3 shift)
	{
		transform.position -= shift;
	}

	private void UpdateTargetPositionToCorrectOffset(float normalizedTime)
	{
		// Example: five offsets over a time of 1 give sections of 0.25, so time 0.6 picks elements
		// 2 and 3 (ceil of 2.4) at 0.4 of the way between them.
		float sectionLength = totalArrayTime / (offsetArray.Length - 1);
		int upperArrayElement = Mathf.CeilToInt(normalizedTime / sectionLength);
		// A time of exactly 0 would give element 0 and a lower index of -1, so it is moved into
		// the first section.
		if (upperArrayElement == 0) {upperArrayElement = 1;}
		int lowerArrayElement = upperArrayElement - 1;
		
		float upperMark = upperArrayElement * sectionLength;
		float lowerMark = lowerArrayElement * sectionLength;
		float distance = upperMark - lowerMark;
		float normalisedInSegment = (normalizedTime - lowerMark) / distance;
		
		Vector3 lowerPos = offsetArray[lowerArrayElement];
		Vector3 upperPos = offsetArray[upperArrayElement];

		localOffset = Vector3.Lerp(lowerPos, upperPos, normalisedInSegment);
		targetPosition = transformToFollow.TransformPoint(localOffset);
		if (clampY && targetPosition.y > clampedYPos)
			targetPosition.y = clampedYPos;
	}
}
