using FMODUnity;
using UnityEngine;

/*
 * Plays a sound where the object hits something hard enough, while active (Scarecrow turns it on
 * for its falling parts).
 */
public class OnCollisionPlaySound : MonoBehaviour
{
	public bool active;
	[SerializeField, EventRef] private string eventRef_collision;
	[SerializeField] private float minimumImpactVelocity = 1f;

	private void OnCollisionEnter(Collision collision)
	{
		if (active && collision.relativeVelocity.magnitude >= minimumImpactVelocity)
		{
			RuntimeManager.PlayOneShotSafe(eventRef_collision, transform.position);
		}
	}
}
