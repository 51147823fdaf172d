/*
 * Starts the sibling ParticleSystem at a random whole-second time from 0 to 4999.
 */
using UnityEngine;

public class ParticleSystemTimeOffset : MonoBehaviour
{
	private void Start()
	{
		GetComponent<ParticleSystem>().time = Random.Range(0, 5000);
	}

	private void Update()
	{
	}
}
