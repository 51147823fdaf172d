// Stand-in for UnityEngine.Collision and UnityEngine.ContactPoint: the data handed to OnCollision* callbacks.
using System;

namespace UnityEngine
{
	public struct ContactPoint
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public Collider thisCollider { get; set; }
		public Collider otherCollider { get; set; }
		public float separation { get; set; }
	}

	public class Collision
	{
		private ContactPoint[] m_Contacts = new ContactPoint[0];

		/// <summary>
		/// Unity's Collision has only getters, filled in by the physics engine; these setters let
		/// code build one by hand.
		/// </summary>
		public Collider collider { get; set; }
		public Rigidbody rigidbody { get; set; }
		public Vector3 relativeVelocity { get; set; }
		public Vector3 impulse { get; set; }

		public Transform transform => rigidbody != null ? rigidbody.transform : collider != null ? collider.transform : null;
		public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider != null ? collider.gameObject : null;

		public ContactPoint[] contacts
		{
			get => (ContactPoint[])m_Contacts.Clone();
			set => m_Contacts = value ?? new ContactPoint[0];
		}

		public int contactCount => m_Contacts.Length;

		public ContactPoint GetContact(int index)
		{
			return m_Contacts[index];
		}
	}
}
