/*
 * Defines a dialogue asset: an ordered list of voice lines with delays, a play mode and flags,
 * plus Instance_VoiceData, which plays one run of it. Play registers the instance with Dialogue
 * and starts a coroutine that waits startDelay, plays lines according to the mode, waits endDelay
 * and then calls Cancel; Cancel can also end playback early. Subtitles and a lipsync level are
 * read from the running FMOD event. For example, startDelay 1, three 2 s lines in InOrder and
 * endDelay 1 take 8 s in total.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FMOD.Studio;
using UnityEngine;

[CreateAssetMenu(fileName = "DialogueData", menuName = "Raft/Dialogue/DialogueData")]
public class SO_VoiceData : ScriptableObject
{
	public enum VoiceDataPlayMode
	{
		None,
		InOrder,
		Random,
		InOrderOneAtATime,
		Single
	}

	public class Instance_VoiceData
	{
		public List<SO_VoiceLine> voiceLines;

		public bool isActive;

		public int currentVoiceLineIndex;

		public Action<Instance_VoiceData> OnStarted;

		public Action<SO_VoiceLine> OnVoiceLinePlayed;

		public Action<Instance_VoiceData> OnCanceled;

		public SO_VoiceData voiceData;

		public Network_Player startedPlayer;

		private Dialogue _attachedDialogue;

		private Coroutine coroutine_playdialouge;

		private EventInstance eventInstance;

		public int CurrentVoiceLineIndex
		{
			get
			{
				// InOrder leaves the index equal to Count after the last line, so this clamps it
				// for subtitle lookup; an empty list gives -1.
				if (currentVoiceLineIndex >= voiceLines.Count)
				{
					return voiceLines.Count - 1;
				}
				return currentVoiceLineIndex;
			}
		}

		public Dialogue AttachedDialogue => _attachedDialogue;

		public Instance_VoiceData(SO_VoiceData vD, Network_Player player)
		{
			voiceLines = vD.voiceLines;
			voiceData = vD;
			startedPlayer = player;
		}

		public void Play(Dialogue dialogue, int voiceLineIndex = -1)
		{
			_attachedDialogue = dialogue;
			Dialogue.TrackDialogue(this);
			OnStarted?.Invoke(this);
			coroutine_playdialouge = CoroutineManager.Singleton.AddCoroutine(PlayDialogue(voiceLineIndex));
		}

		/// <summary>
		/// Pass false to keep the index so the next Play resumes from it; the coroutine also calls
		/// this on itself when it finishes.
		/// </summary>
		public void Cancel(bool resetVoiceLineIndex = true)
		{
			if (resetVoiceLineIndex)
			{
				currentVoiceLineIndex = 0;
			}
			Dialogue.UnTrackDialogue(this);
			OnCanceled?.Invoke(this);
			if (eventInstance.isValid())
			{
				eventInstance.stopReleaseClear(STOP_MODE.IMMEDIATE);
			}
			isActive = false;
			CoroutineManager.Singleton.StopCoroutine(coroutine_playdialouge);
		}

		public string GetCurrentSubtitleText()
		{
			string localization = voiceData.voiceLines[CurrentVoiceLineIndex].Localization;
			if (AttachedDialogue.voiceActor == null)
			{
				return localization;
			}
			return AttachedDialogue.voiceActor.displayName + Environment.NewLine + localization;
		}

		public float GetNormalizedVolume()
		{
			if (eventInstance.isValid())
			{
				float value = 0f;
				float value2 = 0f;
				// Reads the final value of the event's lipsync parameter, clamped to 0..1; returns
				// 0 when no event is playing.
				eventInstance.getParameterValue("lipsync", out value, out value2);
				return Mathf.Clamp01(value2);
			}
			return 0f;
		}

		private float PlayIndex(int index)
		{
			// An out-of-range index plays nothing and returns 0, so the caller's wait ends at
			// once.
			if (!voiceLines.IsIndexWithinRange(index))
			{
				return 0f;
			}
			SO_VoiceLine sO_VoiceLine = voiceLines[index];
			// A line that is not two-dimensional and has no attached dialogue plays no sound, yet
			// still reports the line and returns its duration.
			if (voiceData.twoDimensional)
			{
				eventInstance = SoundManager.PlayProgrammerSound(sO_VoiceLine.eventRef, sO_VoiceLine.eventKey);
			}
			else if (AttachedDialogue != null)
			{
				eventInstance = SoundManager.PlayProgrammerSound(sO_VoiceLine.eventRef, sO_VoiceLine.eventKey, AttachedDialogue.transform);
			}
			OnVoiceLinePlayed?.Invoke(sO_VoiceLine);
			return sO_VoiceLine.Duration;
		}

		private IEnumerator PlayDialogue(int voiceLineIndex)
		{
			yield return new WaitForSeconds(voiceData.startDelay);
			isActive = true;
			switch (voiceData.playMode)
			{
			case VoiceDataPlayMode.None:
			case VoiceDataPlayMode.Random:
				// Plays one line only when a non-negative index is passed;
				// GetVoiceLineFromPlayMode supplies one for Random and -1 otherwise.
				if (voiceLineIndex >= 0)
				{
					currentVoiceLineIndex = voiceLineIndex;
					yield return new WaitForSeconds(PlayIndex(currentVoiceLineIndex));
				}
				break;
			case VoiceDataPlayMode.InOrder:
				while (isActive && currentVoiceLineIndex < voiceLines.Count)
				{
					yield return new WaitForSeconds(PlayIndex(currentVoiceLineIndex));
					currentVoiceLineIndex++;
					if (currentVoiceLineIndex >= voiceLines.Count)
					{
						currentVoiceLineIndex = voiceLines.Count;
					}
				}
				break;
			case VoiceDataPlayMode.InOrderOneAtATime:
				yield return new WaitForSeconds(PlayIndex(currentVoiceLineIndex));
				// Advances by one within 0..Count-1 as the arguments give, and the index reset
				// below is skipped for this mode, so each run plays the next line.
				ExtensionMethods.IncrementCycle(ref currentVoiceLineIndex, 1, 0, voiceLines.Count - 1);
				break;
			case VoiceDataPlayMode.Single:
				// A negative index here is out of range, so nothing plays.
				currentVoiceLineIndex = voiceLineIndex;
				yield return new WaitForSeconds(PlayIndex(currentVoiceLineIndex));
				break;
			}
			yield return new WaitForSeconds(voiceData.endDelay);
			bool resetVoiceLineIndex = voiceData.playMode != VoiceDataPlayMode.InOrderOneAtATime;
			Cancel(resetVoiceLineIndex);
			yield return null;
		}
	}

	public float startDelay = 1f;

	public float endDelay = 1f;

	public bool considerNPCBusyDuringDialogue = true;

	public VoiceDataPlayMode playMode = VoiceDataPlayMode.InOrder;

	public int priority;

	public bool twoDimensional;

	public bool canBeCanceled;

	public List<SO_VoiceLine> voiceLines;

	public float totalVoiceLineDuration;

	public void RefreshVoicelineDurations()
	{
		totalVoiceLineDuration = 0f;
		foreach (SO_VoiceLine voiceLine in voiceLines)
		{
			if (voiceLine != null)
			{
				voiceLine.RefreshDuration();
				totalVoiceLineDuration += voiceLine.Duration;
			}
		}
	}

	public int GetVoiceLineFromPlayMode()
	{
		if (playMode == VoiceDataPlayMode.Random)
		{
			return UnityEngine.Random.Range(0, voiceLines.Count);
		}
		return -1;
	}
}
