/// <summary>
/// Fourteen menu types, from None (0) through Journal (13).
/// </summary>
public enum MenuType
{
	None,
	Inventory,
	BuildMenu,
	PaintMenu,
	PauseMenu,
	Cheat,
	DeathMenu,
	TextWriter,
	ChatField,
	TradingPost,
	Cutscene,
	FishingBait,
	Wardrobe,
	Journal
}
