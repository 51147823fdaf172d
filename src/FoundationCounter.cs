/*
 * Shows the raft's foundation count on a mechanical counter of digit wheels. Once placed, it
 * subscribes to RaftBounds count changes and applies the current count at once. Each change stops
 * the wheel animations still running and starts one per wheel on the shared CoroutineManager,
 * turning each wheel to its digit times 36 degrees. wheels[0] shows the ones digit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FoundationCounter : MonoBehaviour, IBlockPlaced
{
    [SerializeField]
    private float turnTime = 1;
    [SerializeField]
    private Transform[] wheels;
    /// <summary>
    /// Static, so all counters share one RaftBounds lookup, made by the first counter placed.
    /// </summary>
    private static RaftBounds bounds;

    private List<Coroutine> coroutines = new List<Coroutine>();
    private bool hasBeenPlaced = false;

    public void OnBlockPlacedInterface()
    {
        hasBeenPlaced = true;

        if(bounds == null)
        {
            bounds = ComponentManager<RaftBounds>.Value;
        }

        bounds.OnFoundationCountChange += RefreshCount;
        RefreshCount(bounds.FoundationCount);
    }

    private void OnDestroy()
    {
        if (GameManager.IsQuittingGame)
        {
            return;
        }

        if (hasBeenPlaced)
        {
            if (bounds != null)
            {
                bounds.OnFoundationCountChange -= RefreshCount;
            }

            ClearRoutines();
        }
    }

    private void RefreshCount(int newCount)
    {
        ClearRoutines();

        string foundationString = newCount.ToString();

        for (int i = 0; i < wheels.Length; i++)
        {
            // Digits are read from the right: count 47 on three wheels gives '7', then '4', then
            // index -1, which shows 0. Extra digits are dropped, so 1234 on three wheels shows
            // 234.
            int stringIndex = foundationString.Length - 1 - i;
            if (stringIndex >= 0 && stringIndex < foundationString.Length)
            {
                SetWheel(i, (int)char.GetNumericValue(foundationString[stringIndex]));
            }
            else
            {
                SetWheel(i, 0);
            }
        }
    }

    private void SetWheel(int wheelIndex, int number)
    {
        if (wheelIndex < 0 || wheelIndex >= wheels.Length)
        {
            return;
        }

        Transform wheel = wheels[wheelIndex];

        if (wheel != null)
        {
            // Ten digits around a full turn gives 36 degrees per digit; 7 is 252 degrees about the
            // local X axis.
            float targetAngle = number * 36;
            // These coroutines run on CoroutineManager rather than on this object, so their
            // handles are kept so ClearRoutines and OnDestroy can stop them.
            coroutines.Add(CoroutineManager.Singleton.AddCoroutine(TurnWheelToAngle(wheel, targetAngle)));
        }
    }

    private IEnumerator TurnWheelToAngle(Transform wheel, float targetAngle)
    {
        Quaternion startRotation = wheel.localRotation;
        float endTime = Time.time + turnTime;
        while (true)
        {
            // If the wheel is destroyed mid-turn, the coroutine ends quietly.
            if (wheel == null)
            {
                yield break;
            }

            // lerpTime rises from 0 to 1 over turnTime seconds. The start rotation is captured
            // when each coroutine begins, so a restart mid-turn eases on from the current angle.
            float lerpTime = 1f - Mathf.Clamp01((endTime - Time.time) / turnTime);
            wheel.localRotation = Quaternion.Lerp(startRotation, Quaternion.AngleAxis(targetAngle, Vector3.right), lerpTime);

            if (lerpTime >= 1)
            {
                break;
            }

            yield return null;
        }
    }

    private void ClearRoutines()
    {
        if (coroutines != null)
        {
            for (int i = 0; i < coroutines.Count; i++)
            {
                Coroutine item = coroutines[i];
                if (item != null)
                {
                    CoroutineManager.Singleton.StopCoroutine(item);
                }
            }

            coroutines.Clear();
        }
    }
}
