// Stand-in for UnityEngine.CharacterController and ControllerColliderHit: Move shifts the transform
// by the motion (nothing to collide with, so it reports no contact and is never grounded).
using System;

namespace UnityEngine
{
	public class CharacterController : Collider
	{
		private Vector3 m_Velocity;
		private CollisionFlags m_CollisionFlags;

		public Vector3 center { get; set; }
		public float height { get; set; } = 2f;
		public float radius { get; set; } = 0.5f;
		public float slopeLimit { get; set; } = 45f;
		public float stepOffset { get; set; } = 0.3f;
		public float skinWidth { get; set; } = 0.08f;
		public float minMoveDistance { get; set; } = 0.001f;
		public bool detectCollisions { get; set; } = true;
		public bool enableOverlapRecovery { get; set; } = true;

		public Vector3 velocity => m_Velocity;
		public bool isGrounded => (m_CollisionFlags & CollisionFlags.Below) != 0;
		public CollisionFlags collisionFlags => m_CollisionFlags;

		public override Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(radius * 2f, Mathf.Max(height, radius * 2f), radius * 2f);
				return LocalBoxToWorld(center, size);
			}
		}

		public CollisionFlags Move(Vector3 motion)
		{
			if (!enabled)
			{
				return CollisionFlags.None;
			}
			if (motion.sqrMagnitude >= minMoveDistance * minMoveDistance)
			{
				transform.position += motion;
			}
			float dt = Time.deltaTime;
			// velocity comes from the requested motion, even one too short to be applied above;
			// Unity's velocity follows the movement the controller actually made.
			m_Velocity = dt > 0f ? motion / dt : Vector3.zero;
			m_CollisionFlags = CollisionFlags.None;
			return m_CollisionFlags;
		}
	}

	public class ControllerColliderHit
	{
		public CharacterController controller { get; set; }
		public Collider collider { get; set; }
		public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
		public GameObject gameObject => collider != null ? collider.gameObject : null;
		public Transform transform => collider != null ? collider.transform : null;
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public Vector3 moveDirection { get; set; }
		public float moveLength { get; set; }
	}
}
