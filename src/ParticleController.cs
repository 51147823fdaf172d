/*
 * Parent falls back to the component's own transform when particleParent is unset, so placing and
 * turning move every child system together; every loop skips null array entries.
 */
using UnityEngine;

/*
 * A group of particle systems under one parent that is placed, turned and played together
 * (wood chips where a tool hits, splashes, weather).
 */
public class ParticleController : MonoBehaviour
{
	public Transform particleParent;
	public ParticleSystem[] particleSystems = new ParticleSystem[0];

	public bool IsPlaying
	{
		get
		{
			// Returns true as soon as one system plays; an empty array gives false.
			foreach (ParticleSystem particles in particleSystems)
			{
				if (particles != null && particles.isPlaying)
				{
					return true;
				}
			}
			return false;
		}
	}

	private Transform Parent
	{
		get { return particleParent != null ? particleParent : transform; }
	}

	public void SetPosition(Vector3 position)
	{
		Parent.position = position;
	}

	public void SetLookRotation(Vector3 direction)
	{
		// A zero direction is ignored and the last rotation is kept, since LookRotation needs a
		// non-zero vector.
		if (direction != Vector3.zero)
		{
			Parent.rotation = Quaternion.LookRotation(direction);
		}
	}

	public void PlayParticles()
	{
		foreach (ParticleSystem particles in particleSystems)
		{
			if (particles != null)
			{
				particles.Play();
			}
		}
	}

	public void StopParticles()
	{
		foreach (ParticleSystem particles in particleSystems)
		{
			if (particles != null)
			{
				particles.Stop();
			}
		}
	}

	public void SetPrewarmState(bool prewarm)
	{
		foreach (ParticleSystem particles in particleSystems)
		{
			if (particles != null)
			{
				// MainModule is a handle, so setting prewarm on the local copy changes the system
				// itself.
				ParticleSystem.MainModule main = particles.main;
				main.prewarm = prewarm;
			}
		}
	}
}
