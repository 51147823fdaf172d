/*
 * Fades a light in while the player is inside any of its assigned subregions and out to zero
 * otherwise, using the light's starting intensity as the full level.
 */
using UnityEngine;

public class SubregionLight : MonoBehaviour
{
	private void Awake()
	{
		if (this.light != null)
		{
			// The inspector value of initialIntensity is replaced by the light's own intensity.
			this.initialIntensity = this.light.intensity;
			if (this.disableIntensityAtStart)
			{
				this.light.intensity = 0f;
			}
		}
		if (this.subregions == null || this.subregions.Length == 0)
		{
			Debug.Log("SubregionLight has no subregion assigned", base.gameObject);
		}
	}

	private void Update()
	{
		if (this.light == null)
		{
			return;
		}
		bool flag = false;
		foreach (Subregion subregion in this.subregions)
		{
			if (!(subregion == null) && subregion.playerIsWithinSubregion)
			{
				flag = true;
				break;
			}
		}
		// A disabled light keeps its current intensity until enabled again.
		if (this.light.enabled)
		{
			float num = flag ? this.initialIntensity : 0f;
			if (this.light.intensity != num)
			{
				// MoveTowards changes at most lerpSpeed units per second; from 0 to 2 at speed 1
				// takes two seconds.
				this.light.intensity = Mathf.MoveTowards(this.light.intensity, num, Time.deltaTime * this.lerpSpeed);
			}
		}
	}

	private void OnDrawGizmos()
	{
		float num = 0f;
		// A red, larger sphere flags a missing first subregion; yellow marks a linked one.
		if (this.subregions == null || this.subregions.Length == 0 || this.subregions[0] == null)
		{
			Gizmos.color = Color.red;
			num = 0.5f;
		}
		else
		{
			Gizmos.color = Color.yellow;
			num = 0.25f;
			if (this.subregions[0] != null)
			{
				Gizmos.DrawLine(base.transform.position, this.subregions[0].transform.position);
			}
		}
		Gizmos.DrawSphere(base.transform.position, num);
	}

	private bool IsEditorPlaying()
	{
		return Application.isPlaying;
	}

	[SerializeField]
	private bool disableIntensityAtStart;

	[SerializeField]
	private Light light;

	[SerializeField]
	private Subregion[] subregions;

	[SerializeField]
	private float lerpSpeed = 1f;

	[SerializeField]
	private float initialIntensity = 1f;
}
