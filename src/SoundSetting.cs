/*
 * What AI_State_SoundPlayer does with a sound when its state event comes: play it, stop it at once,
 * restart it (key in with its fade-in) or let it end on its cue (key off with its fade-out).
 */
public enum SoundSetting
{
	Play,
	Stop,
	KeyInFadeIn,
	KeyoffFadeOut
}
