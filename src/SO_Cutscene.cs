using UnityEngine;

[CreateAssetMenu(fileName = "SO_Cutscene", menuName = "Raft/Cutscene")]
public class SO_Cutscene : ScriptableObject
{
	public CutsceneType type;

	public SO_VoiceData voiceData;

	// Seconds from the start of the cutscene until the voice line plays and the player is locked.
	public float startVoiceDelay;

	public float lockPlayerDuration;

	public float cutsceneDuration;
}
