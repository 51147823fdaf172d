/*
 * Two placeable blocks, a juicer and a pot, each of whose creation data wraps its own serialized
 * component inside a pot block record.
 */
using UnityEngine;
using Steamworks;

public class Block_CookingTable_Juicer : Block
{
    [SerializeField]
    private CookingTable_Juicer juicer;

    public override RGD_Block GetBlockCreationData()
    {
        return new RGD_Block_CookingPot(this, new RGD_CookingTable_Juicer(juicer));
    }
}

public class Block_CookingTable_Pot : Block
{
    [SerializeField]
    private CookingTable_Pot cookingPot;

    public override RGD_Block GetBlockCreationData()
    {
        return new RGD_Block_CookingPot(this, new RGD_CookingTable_Pot(cookingPot));
    }
}
