/*
 * Adds fuel to the cooking table from a child FuelNetwork found in OnBlockPlaced. Cooking needs
 * fuel that is burning with a count above zero, and starting needs fuel that is not yet burning.
 * StartCooking lights the fuel and FinishCooking puts it out. Update runs Fuel.UpdateFuel on each
 * placed frame before the base update.
 */
using System;
using Steamworks;
using UnityEngine;

public class CookingTable_Pot : CookingTable
{
	public Fuel Fuel
	{
		get
		{
			return this.fuelInsertion.Fuel;
		}
	}

	protected override void Update()
	{
		if (!this.hasBeenPlaced)
		{
			return;
		}
		this.Fuel.UpdateFuel();
		base.Update();
		this.HandleAnimations();
	}

	protected override void OnBlockPlaced()
	{
		base.OnBlockPlaced();
		this.fuelInsertion = base.GetComponentInChildren<FuelNetwork>();
		this.Fuel.StopBurning();
	}

	protected override bool IsCooking()
	{
		return base.IsCooking() && this.Fuel.IsBurning() && this.Fuel.GetFuelCount() > 0;
	}

	protected override bool StartCooking(SO_CookingTable_Recipe recipe)
	{
		bool flag = base.StartCooking(recipe);
		if (flag)
		{
			this.Fuel.StartBurning();
		}
		return flag;
	}

	protected override void FinishCooking()
	{
		base.FinishCooking();
		this.Fuel.StopBurning();
	}

	public override bool CanStartCooking()
	{
		return base.CanStartCooking() && !this.Fuel.IsBurning() && this.Fuel.GetFuelCount() > 0;
	}

	/// <summary>
	/// If a recipe is waiting and fuel is present but not burning, this relights it. With no fuel,
	/// the animator shows Stalling until burning resumes.
	/// </summary>
	private void HandleAnimations()
	{
		if (!this.Fuel.IsBurning() && this.Fuel.GetFuelCount() > 0 && this.CurrentRecipe != null && this.Portions <= 0u)
		{
			this.Fuel.StartBurning();
			this.anim.SetBool("Cooking", true);
			return;
		}
		if (!this.Fuel.IsBurning() && this.CurrentRecipe != null && this.Portions <= 0u)
		{
			this.anim.SetBool("Stalling", true);
			return;
		}
		if (this.Fuel.IsBurning())
		{
			this.anim.SetBool("Stalling", false);
		}
	}

	public override RGD Serialize_Save()
	{
		if (this.hasBeenPlaced)
		{
			return new RGD_Block_CookingPot(base.GetComponent<Block>(), new RGD_CookingTable_Pot(this));
		}
		return base.Serialize_Save();
	}

	public override void RestoreCookingPot(RGD_CookingPot rgdCookingPot)
	{
		if (rgdCookingPot == null)
		{
			return;
		}
		base.RestoreCookingPot(rgdCookingPot);
		RGD_CookingTable_Pot rgd_CookingTable_Pot = rgdCookingPot as RGD_CookingTable_Pot;
		if (rgd_CookingTable_Pot != null)
		{
			if (rgd_CookingTable_Pot.rgdFuel != null)
			{
				rgd_CookingTable_Pot.rgdFuel.RestoreFuel(this.Fuel);
			}
			// A table saved mid-cook resumes burning after loading.
			if (this.CurrentRecipe != null && this.Portions <= 0u)
			{
				this.Fuel.StartBurning();
			}
		}
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		Messages type = msg.Type;
		if (type == Messages.Fuel_Increment)
		{
			return this.fuelInsertion.OnFuelMessage(msg as Message_Fuel);
		}
		return base.Deserialize(msg, remoteID);
	}

	private FuelNetwork fuelInsertion;
}
