/*
 * Each hit subtracts damage and plays the effect; at zero or below the target is finished, and
 * isDestroyed makes every later hit do nothing.
 */
using UnityEngine;

public class LaserChallenge_Target : MonoBehaviour
{
	public ParticleSystem particlesHit;

	public QuestInteractable interactable;

	private bool isDestroyed;

	public int hp = 100;

	public void HitWithLaser(int damage = 1)
	{
		if (!isDestroyed)
		{
			hp -= damage;
			particlesHit.PlaySafe();
			if (hp <= 0)
			{
				// Only the host sends this, so the objective fires once.
				if (Raft_Network.IsHost)
				{
					interactable.SendOnInteractNetwork(null, sendFullInputData: true);
				}
				isDestroyed = true;
				particlesHit.StopSafe();
			}
		}
	}
}
