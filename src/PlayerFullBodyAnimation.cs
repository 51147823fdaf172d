/*
 * Full-body animations; PlayerAnimator parses "Name_N" and sets the animator's FullBodyIndex to N.
 */
public enum PlayerFullBodyAnimation
{
	None_0,
	UsingInstrument_3,
	Ziplining_4
}
