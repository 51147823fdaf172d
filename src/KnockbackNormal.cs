/*
 * Pushes a colliding player along the negated contact normal, with its vertical part set to
 * knockLift, scaled by knockForce and passed to the player's controller.
 */
using UnityEngine;

public class KnockbackNormal : MonoBehaviour
{
	private void OnCollisionEnter(Collision collision)
	{
		Network_Player component = collision.gameObject.GetComponent<Network_Player>();
		if (component != null)
		{
			Vector3 normal = collision.GetContact(0).normal;
			normal.Normalize();
			normal *= -1f;
			normal.y = this.knockLift;
			component.PersonController.AddExternalVelocity(normal * this.knockForce, 1f);
		}
	}

	public float knockForce = 15f;

	[Range(0f, 1f)]
	public float knockLift = 0.1f;
}
