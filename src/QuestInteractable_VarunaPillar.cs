/*
 * A pillar that accepts an explosive barrel from a player carrying one, and only while its state
 * equals placeBarrelIndex. A successful interaction destroys the carried barrel. Once the pillar
 * reaches its maximum state, the local player, if within knockbackRadius of the midpoint, is
 * pushed away with a force that falls off linearly with distance. Being busy does not stop a
 * player from interacting.
 */
using System;
using UnityEngine;

public class QuestInteractable_VarunaPillar : QuestInteractable
{
	protected override bool IsPlayerConsideredBusy
	{
		get
		{
			return false;
		}
	}

	private void OnDrawGizmos()
	{
		if (this.midPointOfPillar != null)
		{
			Gizmos.DrawWireSphere(this.midPointOfPillar.position, this.knockbackRadius);
		}
	}

	public override bool HasInteractRequirement(Network_Player player, bool hasInventoryValidation = false)
	{
		// The state and barrel checks run first, so the base check runs only when both pass.
		return this.CurrentObjectStateIndex == this.placeBarrelIndex && this.IsPlayerHoldingBarrel(player) && base.HasInteractRequirement(player, hasInventoryValidation);
	}

	public override void DisplayRequirementText(Network_Player player)
	{
		// Outside the barrel-placing state, no requirement text is shown at all.
		if (this.CurrentObjectStateIndex != this.placeBarrelIndex)
		{
			return;
		}
		base.DisplayRequirementText(player);
	}

	public override bool CanPlayerInteract(Network_Player player, bool overwriteInventoryValidation = false)
	{
		return this.CurrentObjectStateIndex == this.placeBarrelIndex && this.IsPlayerHoldingBarrel(player) && base.CanPlayerInteract(player, overwriteInventoryValidation);
	}

	public override void Interact(Network_Player player, bool successFull)
	{
		base.Interact(player, successFull);
		if (successFull && this.IsPlayerHoldingBarrel(player))
		{
			// The barrel's OnPreDestroy hook runs before its GameObject is destroyed.
			CarryNetworked component = player.CarryingComponent.CarriedObject.GetComponent<CarryNetworked>();
			component.OnPreDestroy();
			UnityEngine.Object.Destroy(component.gameObject);
		}
		// Only the local player on this peer is pushed, whoever did the interacting.
		if (this.IsAtMaxStateIndex && Helper.LocalPlayerIsWithinDistance(this.midPointOfPillar.position, this.knockbackRadius))
		{
			Network_Player localPlayer = Network.GetLocalPlayer();
			if (localPlayer != null)
			{
				Vector3 direction = localPlayer.transform.position - this.midPointOfPillar.position;
				// Example: with a radius of 10, a force of 20 and the player 4 units away, d = 0.6
				// and the push is 12 along the direction away from the midpoint. At or beyond the
				// radius, d is 0.
				float d = 1f - Mathf.Clamp01(direction.magnitude / this.knockbackRadius);
				localPlayer.PersonController.SetExternalVelocity(direction.normalized * (this.knockbackForce * d));
			}
		}
	}

	public override string GetRequirementText()
	{
		// Returns the localized barrel name with a leading space.
		return " " + Helper.GetTerm("Game/ExplosiveBarrel");
	}

	private bool IsPlayerHoldingBarrel(Network_Player player)
	{
		// True only for a non-null player who is carrying an object of type VarunaBossBarrel.
		return player != null && player.CarryingComponent.IsCarrying && player.CarryingComponent.CarriedObject.carryObjectType == CarryObjectType.VarunaBossBarrel;
	}

	public bool killsBoss;

    public int placeBarrelIndex = 1;

    [SerializeField]
	private Transform midPointOfPillar;

	[SerializeField]
	private float knockbackRadius;

	[SerializeField]
	private float knockbackForce;
}
