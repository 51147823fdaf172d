/*
 * The states of a Seagull: hovering above the raft, diving to a crop plot, scarecrow or nest,
 * pecking, flying away, dead, and brooding in a nest (Ruva). Sent as a byte in Message_Seagull_Update.
 */
public enum SeagullState
{
	None,
	Hover,
	Dive,
	Peck,
	FlyAway,
	Dead,
	Ruva
}
