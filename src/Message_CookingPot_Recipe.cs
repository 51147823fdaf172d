/*
 * Network message naming a cooking table and a recipe index; -1 asks the host to choose the
 * recipe.
 */
using System;

[Serializable]
public class Message_CookingPot_Recipe : Message_NetworkBehaviour_ID
{
	public Message_CookingPot_Recipe(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, int recipeIndex) : base(type, behaviour, networkID_ObjectIndex)
	{
		this.recipeIndex = recipeIndex;
	}

	public int recipeIndex;
}
