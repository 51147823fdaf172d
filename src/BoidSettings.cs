using System;
using UnityEngine;

/*
 * Steering settings of AI_Movement.GoldenRuleMovement (boid-style obstacle avoidance for swimmers):
 * how strongly to head for the target and away from obstacles, how far ahead and how wide to look,
 * how fast to turn, and the surface height the creature must stay under.
 */
[Serializable]
public class BoidSettings
{
	public float targetWeight = 1f;
	public float avoidCollisionWeight = 10f;
	public float collisionAvoidDst = 5f;
	public float boundsRadius = 0.5f;
	public float rayOffset;
	public float avoidSurfaceDistance = 1f;
	public float surfaceHeightLevel = -1f;
	public bool lerpRotation;
	public float rotationSpeed = 90f;
	public LayerMask obstacleMask;
}
