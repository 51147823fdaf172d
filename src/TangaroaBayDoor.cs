/*
 * Plays one of three particle systems when an animation event passes "Particle1", "Particle2" or
 * "Particle3"; any other message does nothing.
 */
using UnityEngine;

public class TangaroaBayDoor : MonoBehaviour
{
	public void AnimatorMessage(string message)
	{
		if (message == "Particle1")
		{
			this.particleSystem1.Play();
			return;
		}
		if (message == "Particle2")
		{
			this.particleSystem2.Play();
			return;
		}
		if (message == "Particle3")
		{
			this.particleSystem3.Play();
		}
	}

	public ParticleSystem particleSystem1;

	public ParticleSystem particleSystem2;

	public ParticleSystem particleSystem3;
}
