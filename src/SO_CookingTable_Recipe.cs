using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A cooking pot or juicer recipe (loaded from Resources/SO_CookingRecipes): the ingredients it
/// takes, what it makes and how long it cooks.
/// </summary>
[CreateAssetMenu(fileName = "CookingRecipe", menuName = "Raft/Cooking/CookingTable_Recipe")]
public class SO_CookingTable_Recipe : ScriptableObject
{
	[SerializeField]
	private uint recipeIndex;
	[SerializeField]
	private CookingRecipeType recipeType;
	[SerializeField]
	private Item_Base result;
	[SerializeField]
	private uint portions = 1;
	[SerializeField]
	private float cookTime = 60f;
	[SerializeField]
	private bool isBuff;
	[SerializeField]
	private Cost[] recipeCost = new Cost[0];

	public uint RecipeIndex => recipeIndex;
	public CookingRecipeType RecipeType => recipeType;
	public Item_Base Result => result;
	public uint Portions => portions;
	public float CookTime => cookTime;
	public bool IsBuff => isBuff;
	public Cost[] RecipeCost => recipeCost;
	public bool IsValid => result != null && recipeCost != null && recipeCost.Length > 0;

	public string GetRecipeTypeLabel()
	{
		return Helper.GetTerm("Game/" + recipeType.ToString(), false);
	}

	/// <summary>
	/// True when the ingredients are exactly the recipe's cost: every cost item as many times as
	/// its amount, and nothing else.
	/// </summary>
	public bool DoesIngredientsCompleteRecipe(Item_Base[] ingredients)
	{
		if (ingredients == null || !IsValid)
		{
			return false;
		}
		List<Item_Base> left = new List<Item_Base>(ingredients);
		foreach (Cost cost in recipeCost)
		{
			for (int i = 0; i < cost.amount; i++)
			{
				if (!left.Remove(cost.item))
				{
					return false;
				}
			}
		}
		return left.Count == 0;
	}
}
