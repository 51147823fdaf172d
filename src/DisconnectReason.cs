/// <summary>
/// Disconnect reasons: None (0) precedes three specific reasons.
/// </summary>
public enum DisconnectReason
{
	None,
	HostDisconnected,
	SelfDisconnected,
	Timeout
}
