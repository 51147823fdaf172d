/*
 * Plays the cutscene music, stopping the game and boss music first when stopGameMusic is set; does
 * nothing when ComponentManager holds no SoundManager.
 */
using UnityEngine;

public class Helper_PlayCutsceneMusic : MonoBehaviour
{
	[SerializeField]
	private bool stopGameMusic = true;

	public void ApplyMusicSettings()
	{
		SoundManager soundManager = ComponentManager<SoundManager>.Value;
		if (soundManager == null)
		{
			return;
		}
		if (stopGameMusic)
		{
			soundManager.eventEmitter_Music.StopSafe();
			soundManager.eventEmitter_BossMusic.StopSafe();
		}
		soundManager.eventEmitter_CutsceneMusic.PlaySafe();
	}
}
