/*
 * Describes one voice line: an FMOD event and key, a localization term for subtitles and a
 * duration used to time playback. RefreshDuration measures the audio for the key when both event
 * fields are set, and otherwise estimates from the subtitle's word count. Duration adds endDelay
 * to the stored value.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "VoiceLine", menuName = "Raft/Dialogue/VoiceLine")]
public class SO_VoiceLine : ScriptableObject
{
	[FMODUnity.EventRef]
	public string eventRef;

	public string eventKey;

	[SerializeField]
	public string localizationTerm;

	[SerializeField]
	private float endDelay;

	[SerializeField]
	private float duration;

	public float Duration => duration + endDelay;

	public string Localization
	{
		get
		{
			string text = Helper.GetTerm(localizationTerm, false);
			// Falls back to the raw term when no translation is found.
			if (text.IsNullOrEmpty())
			{
				text = localizationTerm;
			}
			return text;
		}
	}

	public void RefreshDuration()
	{
		if (string.IsNullOrEmpty(eventRef) || string.IsNullOrEmpty(eventKey))
		{
			SetDurationFromSubtitleLength();
			return;
		}
		SetDurationFromClipLength();
	}

	private void SetDurationFromClipLength()
	{
		FMOD.Studio.SOUND_INFO info = default(FMOD.Studio.SOUND_INFO);
		FMOD.RESULT soundInfo = FMODUnity.RuntimeManager.StudioSystem.getSoundInfo(eventKey, out info);
		if (soundInfo != FMOD.RESULT.OK)
		{
			UnityEngine.Debug.Log(string.Concat(soundInfo, " ", eventKey), this);
			return;
		}
		FMOD.MODE mODE = FMOD.MODE.LOOP_NORMAL | FMOD.MODE.CREATECOMPRESSEDSAMPLE | FMOD.MODE.OPENONLY;
		FMOD.Sound sound = default(FMOD.Sound);
		// The sound is opened only to read its length; a 2500 ms subsound gives 2.5 s. If the
		// lookup or the creation fails, duration keeps its previous value.
		if (FMODUnity.RuntimeManager.LowlevelSystem.createSound(info.name_or_data, mODE | info.mode, ref info.exinfo, out sound) == FMOD.RESULT.OK)
		{
			FMOD.Sound sound2 = default(FMOD.Sound);
			sound.getSubSound(info.subsoundindex, out sound2);
			sound2.getLength(out var length, FMOD.TIMEUNIT.MS);
			duration = (float)length * 0.001f;
			sound.release();
		}
		if (duration == 0f)
		{
			UnityEngine.Debug.Log("Duration was set to 0", this);
		}
	}

	private void SetDurationFromSubtitleLength()
	{
		string localization = Localization;
		if (localization.IsNullOrEmpty())
		{
			UnityEngine.Debug.Log("Can't set voiceline duration because localizationterm is null");
			return;
		}
		string[] array = localization.Split(' ');
		// Each space-separated word counts 0.35 s with a 3 s floor: 5 words gives 3 s, and 12
		// words gives 4.2 s.
		duration = Mathf.Clamp((float)array.Length * 0.35f, 3f, float.MaxValue);
		if (duration == 0f)
		{
			UnityEngine.Debug.Log("Duration was set to 0", this);
		}
	}
}
