/*
 * An item definition: a ScriptableObject asset loaded by ItemManager from Resources "IItems".
 * Each item has a unique index (sent over the network and saved) and a unique name (used in
 * code), a number of uses per item, and one settings block per aspect (inventory, consumption,
 * use in hand, equipment, recipe, building, cooking). ItemInstance clones the blocks per stack.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Item_", menuName = "Item")]
public class Item_Base : ScriptableObject
{
	public int UniqueIndex;
	public string UniqueName;
	public int MaxUses = 1;

	public Gradient BarGradient = new Gradient();

	public ItemInstance_Inventory settings_Inventory = new ItemInstance_Inventory();
	public ItemInstance_Consumeable settings_consumeable = new ItemInstance_Consumeable();
	public ItemInstance_Usable settings_usable = new ItemInstance_Usable();
	public ItemInstance_Equipment settings_equipment = new ItemInstance_Equipment();
	public ItemInstance_Recipe settings_recipe = new ItemInstance_Recipe();
	public ItemInstance_Buildable settings_buildable = new ItemInstance_Buildable();
	public ItemInstance_Cookable settings_cookable = new ItemInstance_Cookable();
}
