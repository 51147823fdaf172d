/*
 * Animates mouth and eyebrow blend shapes while the linked Dialogue speaks. Each played voice line
 * starts PlayAnimation through CoroutineManager for the line's duration. PlayAnimation launches
 * one PingPongBlendShapeRange per BlendShapeForm and eases volume toward the instance's normalized
 * volume, and every weight written is scaled by that volume. BlendShapeForm holds the random
 * ranges for peak weight, rise-and-fall time and pause, the candidate shape indexes, and the
 * routine handle used to stop it.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
public class BlendShapeForm
{
    public Interval_Int valueInterval;
    public Interval_Float playInterval;
    public Interval_Float pauseInterval;

    public int[] shapeIndexes;
    public Coroutine routine;
}

public class LipSync : MonoBehaviour
{
    [SerializeField] private SkinnedMeshRenderer skinnedMeshRenderer;

    [SerializeField] public Dialogue dialogue;

    [SerializeField] BlendShapeForm mouthForm;
    [SerializeField] BlendShapeForm eyebrowForm;

    private Coroutine sync;
    [SerializeField] float volumeLerpSpeed = 1f;

    /// <summary>
    /// Both are written at runtime. volume multiplies every blend weight, so 0 flattens the face.
    /// </summary>
    [SerializeField] private float targetVolume;
    [SerializeField] private float volume;

    #region MonoBehaviour

    public void Start()
    {
        if (dialogue != null)
        {
            dialogue.OnVoiceLinePlayed += StartSync;
            dialogue.OnVoiceDataCancelled += StopSync;
        }
    }

    public void OnDestroy()
    {
        if (dialogue != null && !GameManager.IsQuittingApplication)
        {
            dialogue.OnVoiceLinePlayed -= StartSync;
            dialogue.OnVoiceDataCancelled -= StopSync;

            StopAllCoroutines();
            if (sync != null)
                CoroutineManager.Singleton.StopCoroutine(sync);
            StopFormRoutines();
        }
    }

    #endregion

    #region Blendshape Animations

    private void StartSync(SO_VoiceLine voiceLine)
    {
        sync = CoroutineManager.Singleton.AddCoroutine(PlayAnimation(voiceLine.Duration));
    }

    /// <summary>
    /// Stops only the outer routine. Setting volume to 0 makes any form routines still running
    /// write zero weights.
    /// </summary>
    private void StopSync(SO_VoiceData.Instance_VoiceData instance)
    {
        if (gameObject != null && sync != null && instance != null)
        {
            CoroutineManager.Singleton.StopCoroutine(sync);
            volume = 0;
        }
    }

    private void StopFormRoutines()
    {
        if (eyebrowForm.routine != null)
            CoroutineManager.Singleton.StopCoroutine(eyebrowForm.routine);
        if (mouthForm.routine != null)
            CoroutineManager.Singleton.StopCoroutine(mouthForm.routine);
    }

    /// <summary>
    /// Runs frames until time seconds have passed, then resets volume. The form routines run
    /// separately and each ends at the same total time.
    /// </summary>
    private IEnumerator PlayAnimation(float time)
    {
        eyebrowForm.routine = CoroutineManager.Singleton.AddCoroutine(PingPongBlendShapeRange(eyebrowForm, time));
        mouthForm.routine = CoroutineManager.Singleton.AddCoroutine(PingPongBlendShapeRange(mouthForm, time));

        float timer = 0;
        while (true)
        {
            timer += Time.deltaTime;
            if (timer >= time)
            {
                break;
            }

            if (dialogue != null && dialogue.currentDialogueInstance != null)
            {
                targetVolume = dialogue.currentDialogueInstance.GetNormalizedVolume();
                volume = Mathf.Lerp(volume, targetVolume, Time.deltaTime * volumeLerpSpeed);
            }
            yield return null;
        }

        volume = 0;
    }

    /// <summary>
    /// Chains rise-and-fall cycles on randomly chosen shapes until totalTime is used up. Each cycle
    /// lasts twice a random play value and is cut to fit what remains: with totalTime 3 and play
    /// values of 1, the first cycle takes 2 seconds and the second is cut to 1. A positive maximum
    /// pause adds a random wait between cycles.
    /// </summary>
    private IEnumerator PingPongBlendShapeRange(BlendShapeForm form, float totalTime)
    {
        float timer = 0;
        while (true)
        {
            float shapeTime = form.playInterval.GetRandomValue() * 2;
            if (timer + shapeTime >= totalTime)
                shapeTime = totalTime - timer;
            yield return PingPongBlendShape(form.shapeIndexes[UnityEngine.Random.Range(0, form.shapeIndexes.Length)], form.valueInterval.GetRandomValue(), shapeTime);
            timer += shapeTime;
            if (timer >= totalTime)
                yield break;

            if (form.pauseInterval.maxValue > 0)
            {
                yield return new WaitForSeconds(form.pauseInterval.GetRandomValue());
            }
            yield return null;
        }
    }

    /// <summary>
    /// Raises the weight from 0 to newValue over half of totalTime, then runs the timer backwards
    /// to lower it over the other half. Example: with totalTime 2, the weight peaks after 1 second
    /// and returns to 0 at about 2 seconds.
    /// </summary>
    private IEnumerator PingPongBlendShape(int blendIndex, float newValue, float totalTime)
    {
        float timer = 0;
        int direction = 1;
        while (true)
        {
            timer += Time.deltaTime * direction;
            float t = Mathf.Clamp01(timer / (totalTime / 2));
            if (skinnedMeshRenderer != null)
            {
                skinnedMeshRenderer.SetBlendShapeWeight(blendIndex, Mathf.Lerp(0, newValue, t) * volume);
            }
            if (t >= 1)
                direction = -1;
            else if (t <= 0 && direction == -1)
                break;
            yield return null;
        }
    }

    #endregion
}
