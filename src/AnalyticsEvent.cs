/*
 * The game events that AnalyticsHelper records.
 */
public enum AnalyticsEvent
{
	PLAYER_DEATH,
	SHARK_DEATH,
	SHARK_KILLPLAYER,
	ANIMAL_KILLPLAYER,
	LAUNCHGAME
}
