/*
 * Holds the speaker name that subtitles show above each line.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "VoiceActor", menuName = "Raft/Dialogue/VoiceActor")]
public class SO_VoiceActor : ScriptableObject
{
	public string displayName;
}
