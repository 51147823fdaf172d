/*
 * The states of the older, self-contained Shark: swimming about under water or at the surface,
 * searching for nothing, attacking the raft or a player, diving away, dead and sinking.
 */
public enum SharkState
{
	None,
	PassiveWater,
	PassiveSurface,
	NoTarget,
	AttackRaft,
	AttackPlayer,
	Dive,
	Dead,
	DeadSink
}
