/*
 * Game-mode settings for players: damage taken and dealt, what dying costs, starting items and
 * recipes, unlimited resources and the creative-mode freedoms.
 */
using System;

[Serializable]
public class PlayerSpecificVariables
{
	public bool alwaysHealthy;
	public bool allowNoclip;
	public bool canSurrender = true;
	public bool clearInventoryOnSurrender;
	public bool leaveSomeItems = true;
	public bool recieveFallDamage = true;
	public bool giveStartingItems;
	public bool unlimitedResources;
	public bool learnAllRecipiesAtStart;
	public bool negateOutgoingPlayerDamage;
	public float damageTakenMultiplier = 1f;
	public float outgoingDamageMultiplierPVE = 1f;
}
