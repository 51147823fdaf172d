/*
 * While Sinking is true, moves its object down at sinkSpeed and spins it by a random vector scaled
 * by rotationSped. A new random vector is picked each time Sinking switches from off to on.
 */
using UnityEngine;

public class Sink : MonoBehaviour
{
	[SerializeField]
	private float sinkSpeed;

	[SerializeField]
	private float rotationSped;

	[SerializeField]
	private bool sinking;

	private Vector3 randomRotationValues;

	public bool Sinking
	{
		get
		{
			return sinking;
		}
		set
		{
			if (!sinking && value)
			{
				randomRotationValues = Random.insideUnitSphere;
			}
			sinking = value;
		}
	}

	private void Update()
	{
		if (sinking)
		{
			base.transform.position += Vector3.down * sinkSpeed * Time.deltaTime;
			base.transform.eulerAngles += randomRotationValues * Time.deltaTime * rotationSped;
		}
	}
}
