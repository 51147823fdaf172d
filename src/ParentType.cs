/*
 * What a landed throwable is parented to (see Helper.SetParentFromParentType): nothing, or the
 * raft's locked pivot.
 */
public enum ParentType
{
	None,
	LockedPivot
}
