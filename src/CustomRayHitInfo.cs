using UnityEngine;

/*
 * The obstruction rays AI_Movement casts around a creature (front, left, right, up, down) and what
 * they hit. Each ray keeps its own hit flag, so hitFront/hitLeft/hitRight read the last cast of that
 * ray; the caller casts at most once per cooldown and stamps lastUpdateTimeStamp.
 */
public class CustomRayHitInfo
{
	public class CustomRay
	{
		public Ray ray;
		public RaycastHit hit;
		public bool hasHit;
		public float length;

		public CustomRay(Ray ray, float length)
		{
			this.ray = ray;
			this.length = length;
		}

		public bool DoRay(LayerMask mask)
		{
			hasHit = Physics.Raycast(ray, out hit, length, mask);
			return hasHit;
		}

		public void DebugRay()
		{
			Debug.DrawRay(ray.origin, ray.direction.normalized * length, hasHit ? Color.red : Color.green);
		}

		// 1 when the hit is at the ray's start, 0 at its end: the closer, the harder to turn away.
		public float HitNormalDistance()
		{
			return HitNormalDistance(length);
		}

		public float HitNormalDistance(float rayLength)
		{
			return 1f - Mathf.Clamp01(hit.distance / rayLength);
		}
	}

	public CustomRay forward;
	public CustomRay left;
	public CustomRay right;
	public CustomRay up;
	public CustomRay down;

	public float lastUpdateTimeStamp;

	public bool hitFront
	{
		get { return forward.hasHit; }
		set { forward.hasHit = value; }
	}

	public bool hitLeft
	{
		get { return left.hasHit; }
		set { left.hasHit = value; }
	}

	public bool hitRight
	{
		get { return right.hasHit; }
		set { right.hasHit = value; }
	}

	// The rays start at the creature, each along one of its axes; the caller re-aims them before casting.
	// The cooldown between casts is kept by the caller through lastUpdateTimeStamp.
	public CustomRayHitInfo(Transform self, float rayLength, float rayCooldown)
	{
		forward = new CustomRay(new Ray(self.position, self.forward), rayLength);
		left = new CustomRay(new Ray(self.position, -self.right), rayLength);
		right = new CustomRay(new Ray(self.position, self.right), rayLength);
		up = new CustomRay(new Ray(self.position, self.up), rayLength);
		down = new CustomRay(new Ray(self.position, -self.up), rayLength);
	}

	public void ResetBoolHits(bool value)
	{
		forward.hasHit = value;
		left.hasHit = value;
		right.hasHit = value;
		up.hasHit = value;
		down.hasHit = value;
	}
}
