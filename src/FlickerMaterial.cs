/*
 * Swaps a mesh renderer's shared material between two materials in short bursts at random
 * intervals. Update adds frame time to a timer until it reaches a randomly drawn delay. It then
 * draws the next delay and starts the Flicker coroutine through the shared CoroutineManager.
 * Flicker toggles the material a random number of times, waiting a random span after each toggle,
 * and then puts back the material it started from.
 */
using System.Collections;
using UnityEngine;

public class FlickerMaterial : MonoBehaviour
{
	private void Start()
	{
		this.currentDelay = this.delay.GetRandomValue();
	}

	private void Update()
	{
		// If any of the three references is unassigned the effect stays off and the timer does not
		// advance.
		if (this.renderer == null || this.onMaterial == null || this.offMaterial == null)
		{
			return;
		}
		this.timer += Time.deltaTime;
		if (this.timer >= this.currentDelay)
		{
			this.currentDelay = this.delay.GetRandomValue();
			this.timer = 0f;
			if (this.flickerRoutine != null)
			{
				CoroutineManager.Singleton.StopCoroutine(this.flickerRoutine);
				// An interrupted burst may have stopped on either material, so its recorded start
				// material is put back first; the new burst then records that material as its own
				// start.
				if (this.flickerStartMaterial != null)
				{
					this.renderer.sharedMaterial = this.flickerStartMaterial;
				}
			}
			this.flickerRoutine = CoroutineManager.Singleton.AddCoroutine(this.Flicker());
		}
	}

	private IEnumerator Flicker()
	{
		if (this.renderer == null)
		{
			yield break;
		}
		Material startMaterial = (this.renderer != null) ? this.renderer.sharedMaterial : this.onMaterial;
		this.flickerStartMaterial = startMaterial;
		int count = this.numberOfTimes.GetRandomValue();
		for (int i = 0; i < count; i++)
		{
			if (this.renderer == null)
			{
				yield break;
			}
			if (this.renderer != null)
			{
				// Anything other than onMaterial counts as off, so a start material that is
				// neither of the two goes to onMaterial on the first toggle.
				this.renderer.sharedMaterial = ((this.renderer.sharedMaterial == this.onMaterial) ? this.offMaterial : this.onMaterial);
			}
			yield return new WaitForSeconds(this.onOffSpan.GetRandomValue());
		}
		if (this.renderer != null)
		{
			this.renderer.sharedMaterial = startMaterial;
		}
		yield break;
	}

	[SerializeField]
	private MeshRenderer renderer;

	[SerializeField]
	private Material onMaterial;

	[SerializeField]
	private Material offMaterial;

	[SerializeField]
	private Interval_Float delay;

	[SerializeField]
	private Interval_Float onOffSpan;

	[SerializeField]
	private Interval_Int numberOfTimes;

	private float timer;

	private float currentDelay;

	private Coroutine flickerRoutine;

	private Material flickerStartMaterial;
}
