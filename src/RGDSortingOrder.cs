// The order in which saved records are restored (RGD.SortingOrder, lowest first).
public enum RGDSortingOrder
{
	First,
	NetworkBehaviour,
	Block,
	Block_Late,
	Pickups,
	TextWriterObjects,
	TreasurePoints
}
