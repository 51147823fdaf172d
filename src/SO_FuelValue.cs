using UnityEngine;

/// <summary>
/// How much one item is worth in a tank of the given filtration type (loaded by LiquidFuelManager
/// from Resources/FuelValueAssets).
/// </summary>
[CreateAssetMenu(fileName = "FuelValue", menuName = "Raft/Miscellaneous/FuelValue")]
public class SO_FuelValue : ScriptableObject
{
	public FuelValue_FiltrationType fuelFiltrationType;
	public Item_Base itemType;
	public float fuelValue = 1f;
}
