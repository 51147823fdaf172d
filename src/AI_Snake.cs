/*
 * Makes a chain of body parts trail each other. In Start, each part is matched by name to a bone
 * under animatedParent, and any part that follows position is moved under one shared root-level
 * object. Each LateUpdate then sets such parts at their stored offset from their parent and eases
 * their rotation toward the animated pose, while parts that follow neither simply copy the
 * animated local transform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AI_Snake : MonoBehaviour
{
	public float rotationLerpSpeed = 5f;
	[SerializeField] private List<SnakePart> parts = new List<SnakePart>();
	public Transform animatedParent;

	private GameObject partParent;
	private void Start()
	{	
		for(int i = 0; i < parts.Count; i++)
		{
			SnakePart current = parts[i];
			current.animated = animatedParent.FindChildRecursively( current.transform.name );

			// The offset is taken once, in the parent's local space, so the part keeps that
			// spacing however the parent later moves or turns.
			if (current.parent != null)
				current.originalOffset = current.parent.InverseTransformPoint(current.transform.position);

			if(current.position)
			{
				if(partParent == null)
					partParent = new GameObject(transform.name + "-SnakeParent");
				// Under this root object the part no longer inherits its original parent's motion,
				// so LateUpdate alone sets its world pose.
				current.transform.SetParent(partParent.transform);
			}
		}
	}

	private void LateUpdate()
	{
		for(int i = 0; i < parts.Count; i++)
		{
			SnakePart current = parts[i];
				
			if(!current.position && !current.rotation)
			{
				current.transform.localPosition = current.animated.localPosition;
				current.transform.localRotation = current.animated.localRotation;
			}
			else if(current.parent != null)
			{
				if(current.position)	current.transform.position = current.parent.TransformPoint(current.originalOffset);
				if(current.rotation)
				{
					// This lerp targets the rotation recorded on the previous frame, so each part
					// lags its animated pose by a frame plus the easing.
					Quaternion slerp = Quaternion.Lerp(current.transform.rotation, current.previousRotation, Time.deltaTime * rotationLerpSpeed);
					current.transform.rotation = slerp;
					current.previousRotation = current.parent.rotation * current.animated.localRotation;
				}	
			}
		}
	}
	private void OnDestroy()
	{
		// partParent exists only when at least one part follows position.
		if(partParent != null)
			Destroy(partParent);
	}

	[System.Serializable]
	public class SnakePart
	{
		public Transform parent;
		public Transform transform;
		[HideInInspector] public Transform animated;
		[HideInInspector] public Vector3 originalOffset;

		[HideInInspector] public Quaternion previousRotation;
		public bool position = true;
		public bool rotation = true;

	}
}
