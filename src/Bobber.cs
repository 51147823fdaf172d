/*
 * Runs the bite cycle for a cast fishing float. StartBobbing freezes the thrown body and starts a
 * coroutine that waits a random time, then marks a fish as hooked, plays splash and hook sounds
 * and raises OnFishGrabBait. It also starts Flee, which drags the float while the fish is hooked,
 * and FishEscaped, which raises OnFishEscape after a random fight time. StopBobbing ends every
 * coroutine at once and clears the hooked flag; the flags active, fishIsOnHook and fishEscaped
 * carry the cycle's state between these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Bobber : MonoBehaviour
{
    public System.Action OnFishGrabBait;
    public System.Action OnFishEscape;
    [SerializeField]
    private Interval_Float waitTime;
    [SerializeField]
    private Interval_Float fishFightTime;
    [SerializeField]
    private RandomDropper randomDropper;
    [SerializeField]
    private WaterFloatDravelin2 waterFloat;

    [SerializeField]
    private FMODUnity.StudioEventEmitter eventEmitter_FishOnHook;

    [SerializeField]
    private FMODUnity.StudioEventEmitter eventEmitter_FishOnHookPole;

    private Throwable rodThrowable;
    private bool active;
    private bool fishIsOnHook;
    private bool fishEscaped;

    public bool FishIsOnHook {  get { return fishIsOnHook; } }

    private void Awake()
    {
        rodThrowable = transform.GetComponentInParent<Throwable>();
    }

    private void OnValidate()
    {
        if(waterFloat == null)
        {
            waterFloat = GetComponentInParent<WaterFloatDravelin2>();
        }
    }


    public void StartBobbing()
    {
        // Repeated calls while a cycle runs are ignored, so a second bite timer is never started
        // alongside the first.
        if (active) { return; }

        rodThrowable.throwableObjectBody.isKinematic = true;
        active = true;
        fishEscaped = false;
        StartCoroutine(FishOnHook(waitTime.GetRandomValue()));

        eventEmitter_FishOnHook.Stop();
        eventEmitter_FishOnHookPole.Stop();
    }

    public void StopBobbing()
    {
        active = false;
        fishIsOnHook = false;
        StopAllCoroutines();

        // After an escape the emitters are not stopped, so what FishEscaped triggered on them is
        // not cut off here.
        if (fishEscaped == false)
        {
            if (eventEmitter_FishOnHook != null) eventEmitter_FishOnHook.Stop();
            if (eventEmitter_FishOnHookPole != null) eventEmitter_FishOnHookPole.Stop();
        }
    }

    IEnumerator FishOnHook(float timeDelay)
    {
        yield return new WaitForSeconds(timeDelay);

        waterFloat.setToSurface = false;
        fishIsOnHook = true;
        StartCoroutine(Flee());
        ParticleManager.PlaySystem("WaterSplash_Hook", transform.position + Vector3.up * 0.1f);
        eventEmitter_FishOnHook.Play();
        eventEmitter_FishOnHookPole.Play();
        StartCoroutine(FishEscaped(fishFightTime.GetRandomValue()));

        OnFishGrabBait?.Invoke();
    }

    IEnumerator FishEscaped(float timeDelay)
    {
        yield return new WaitForSeconds(timeDelay);

        // fishIsOnHook stays true here, so Flee keeps moving the float until StopBobbing clears
        // it.
        active = false;
        fishEscaped = true;

        eventEmitter_FishOnHook.TriggerQue();
        eventEmitter_FishOnHookPole.TriggerQue();

        OnFishEscape?.Invoke();
    }

    /// <summary>
    /// Moves the float each frame toward a random target direction whose y lies between -2 and -1,
    /// so it always sinks, with x and z stretched up to three times. The target is redrawn after a
    /// random 0 to 1 seconds. At 60 fps the Lerp factor is about 0.05 per frame, so the direction
    /// eases toward each new target rather than snapping to it.
    /// </summary>
    IEnumerator Flee()
    {
        Vector3 fleeDir = UnityEngine.Random.insideUnitSphere;
        fleeDir.y = -1f * UnityEngine.Random.Range(1f, 2f);
        fleeDir.x *= UnityEngine.Random.Range(1f, 3f);
        fleeDir.z *= UnityEngine.Random.Range(1f, 3f);

        Vector3 targetDir = fleeDir;
        float timer = UnityEngine.Random.value;
        while (fishIsOnHook)
        {
            timer -= Time.deltaTime;
            if (timer <= 0)
            {
                timer = UnityEngine.Random.value;
                targetDir = UnityEngine.Random.insideUnitSphere;
                targetDir.y = -1f * UnityEngine.Random.Range(1f, 2f);
                targetDir.x *= UnityEngine.Random.Range(1f, 3f);
                targetDir.z *= UnityEngine.Random.Range(1f, 3f);
            }

            fleeDir = Vector3.Lerp(fleeDir, targetDir, Time.deltaTime * 3);
            transform.position += fleeDir * Time.deltaTime;

            yield return null;
        }
    }
}
