/// <summary>
/// Game modes follow declaration order, so None (4) sits between Easy (3) and Peaceful (5).
/// </summary>
public enum GameMode
{
	Normal,
	Hardcore,
	Creative,
	Easy,
	None,
	Peaceful
}
