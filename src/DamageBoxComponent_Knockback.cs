/*
 * Pushes the local player when the linked DamageBox reports a hit, by adding to or replacing the
 * player's external velocity.
 */
using UnityEngine;

public class DamageBoxComponent_Knockback : DamageBoxComponent
{
	[SerializeField]
	private float knockbackMultiplier = 1f;

	[SerializeField]
	private float resetPlayerGroundedTimer = 0.5f;

	[SerializeField]
	private bool knockbackIsAdditive = true;

	[SerializeField]
	private bool directionIsRelativeToPlayer;

	[SerializeField]
	private Vector3 localKnockbackDirection = Vector3.zero;

	protected override void OnDamageBoxDamagePlayer(Network_Player player)
	{
		base.OnDamageBoxDamagePlayer(player);
		if (player.IsLocalPlayer)
		{
			Vector3 vector = Vector3.zero;
			// The direction points either from the box origin to the player, or along a fixed
			// local direction turned into world space.
			vector = ((!directionIsRelativeToPlayer) ? base.transform.TransformDirection(localKnockbackDirection) : (player.transform.position - base.transform.position));
			// Example: a player at an offset of (3,0,4) normalizes to (0.6,0,0.8), and a
			// multiplier of 5 gives (3,0,4). A zero direction gives no push.
			Vector3 vector2 = vector.normalized * knockbackMultiplier;
			if (knockbackIsAdditive)
			{
				player.PersonController.AddExternalVelocity(vector2, resetPlayerGroundedTimer);
			}
			else
			{
				player.PersonController.SetExternalVelocity(vector2, resetPlayerGroundedTimer);
			}
		}
	}
}
