/*
 * What a Seagull is parented to (Seagull.GetParent): nothing (world space), the raft's locked pivot,
 * or the point that follows the raft. Sent as a byte so clients parent their copy the same way.
 */
public enum SeagullParentEnum
{
	None,
	LockedPivot,
	RaftFollow
}
