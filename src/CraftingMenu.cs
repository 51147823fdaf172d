/*
 * The recipe lists the crafting menu is built from (the crafting screen itself is not in this
 * code): every item with a recipe, and those known from the start. ReselectCategory refreshes the
 * recipes shown for the selected category after a recipe is learned.
 */
using System.Collections.Generic;
using UnityEngine;

public class CraftingMenu : MonoBehaviour
{
	public CraftingCategory selectedCategory;

	private List<Item_Base> allRecipes;
	private List<Item_Base> shownRecipes = new List<Item_Base>();

	public List<Item_Base> AllRecipes
	{
		get
		{
			if (allRecipes == null)
			{
				allRecipes = new List<Item_Base>();
				foreach (Item_Base item in ItemManager.GetAllItems())
				{
					if (item.settings_recipe.NewCost != null && item.settings_recipe.NewCost.Length > 0)
					{
						allRecipes.Add(item);
					}
				}
			}
			return allRecipes;
		}
	}

	public List<Item_Base> RecipesLearnedBeginning
	{
		get { return AllRecipes.FindAll(item => item.settings_recipe.LearnedFromBeginning); }
	}

	/// <summary>
	/// The learned recipes of the selected category, as last shown.
	/// </summary>
	public List<Item_Base> ShownRecipes
	{
		get { return shownRecipes; }
	}

	public void ReselectCategory()
	{
		shownRecipes = AllRecipes.FindAll(item => item.settings_recipe.CraftingCategory == selectedCategory && (item.settings_recipe.Learned || item.settings_recipe.LearnedFromBeginning));
	}
}
