/*
 * Plays a splash sound and particle when the anchor passes down through the water level. It
 * forwards any trigger contact to a receiver as an OnAnchorHit message.
 */
using FMODUnity;
using UnityEngine;

public class Anchor : MonoBehaviour
{
	[SerializeField]
	private Transform reciever;

	[SerializeField]
	private WaterFloatDravelin2 waterFloat;

	[EventRef]
	[SerializeField]
	private string eventRef_waterSplash = string.Empty;

	private float previousY;

	private void Update()
	{
		float prevYPos = waterFloat.PrevYPos;
		float y = base.transform.position.y;
		// Only a downward crossing counts: last frame at 1.2, water at 1.0 and now at 0.8 makes a
		// splash, while rising back up does not.
		if (y < prevYPos && previousY > prevYPos)
		{
			RuntimeManager.PlayOneShot(eventRef_waterSplash, base.transform.position);
			// The particle is parented to the GameManager's locked pivot, so it moves with that
			// transform.
			ParticleManager.PlaySystem("WaterSplash_Hook", base.transform.position).transform.SetParent(SingletonGeneric<GameManager>.Singleton.lockedPivot);
		}
		previousY = y;
	}

	private void OnTriggerEnter(Collider other)
	{
		if (reciever != null)
		{
			// DontRequireReceiver avoids an error when the receiver has no OnAnchorHit method.
			reciever.SendMessage("OnAnchorHit", SendMessageOptions.DontRequireReceiver);
		}
	}

	public void SetReciever(Transform reciever)
	{
		this.reciever = reciever;
	}
}
