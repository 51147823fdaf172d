/// <summary>
/// Channel a message is sent on; the shown game messages use Channel_Game.
/// </summary>
public enum NetworkChannel
{
	Channel_Game,
	Channel_Session
}
