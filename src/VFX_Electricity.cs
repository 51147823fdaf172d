/*
 * Moves an effect object along a list of points at movementSpeed, forward or, with reverse set,
 * backward. On reaching a point it advances currentPathIndex with ExtensionMethods.IncrementCycle.
 * When the new target is path[0] going forward, or the last point in reverse, Paus hides the
 * feedback, jumps the object to that point and shows it again. Update does nothing until Init has
 * run and the effect is active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VFX_Electricity : MonoBehaviour
{
    private static float distanceToReach = 0.02f;

    public GameObject feedbackParent;
    public float movementSpeed = 1f;
    public float pauseTime = 1;
    [HideInInspector]
    public bool reverse;

    List<Vector3> path = new List<Vector3>();

    bool initialized = false;
    bool isActive = false;

    bool paused = false;

    int currentPathIndex = 0;

    Coroutine pauseRoutine;

    private void Update()
    {
        if (!initialized || !isActive)
            return;

        if (paused)
        {
            // SetActive can stop Paus and null pauseRoutine before Paus resets paused, so a null
            // routine here releases the pause.
            if (pauseRoutine == null)
                paused = false;

            return;
        }

        Vector3 targetEndPosition = path[currentPathIndex];
        transform.position = Vector3.MoveTowards(transform.position, targetEndPosition, movementSpeed * Time.deltaTime);

        // MoveTowards never overshoots, so the object lands within 0.02 of the target once a
        // frame's step covers the remaining gap.
        if (Vector3.Distance(transform.position, targetEndPosition) < distanceToReach)
        {
            int lastIndex = path.Count - 1;
            if (reverse)
                ExtensionMethods.IncrementCycle(ref currentPathIndex, -1, 0, lastIndex);
            else
                ExtensionMethods.IncrementCycle(ref currentPathIndex, 1, 0, lastIndex);

            if (!paused)
            {
                if (!reverse && currentPathIndex == 0)
                    pauseRoutine = CoroutineManager.Singleton.AddCoroutine(Paus(path[0]));
                else if (reverse && currentPathIndex == lastIndex)
                    pauseRoutine = CoroutineManager.Singleton.AddCoroutine(Paus(path[lastIndex]));
            }
        }
    }

    private void OnDestroy()
    {
        if(!GameManager.IsQuittingGame)
            if (pauseRoutine != null)
                if (CoroutineManager.Singleton != null)
                {
                    CoroutineManager.Singleton.StopCoroutine(pauseRoutine);
                    pauseRoutine = null;
                }
    }

    public void Init(List<Vector3> path)
    {
        // The caller's list is kept by reference, not copied, so later changes to it affect the
        // path.
        this.path = path;
        initialized = true;
        SetActive(true);
        currentPathIndex = 0;
    }

    public void SetActive(bool value)
    {
        isActive = value;
        feedbackParent.SetActiveSafe(value);

        if (pauseRoutine != null)
        {
            CoroutineManager.Singleton.StopCoroutine(pauseRoutine);
            pauseRoutine = null;
        }
    }

    IEnumerator Paus(Vector3 afterPausPosition)
    {
        paused = true;
        // Example: with pauseTime 1, the object waits 0.5 s with feedback shown, jumps, then waits
        // 0.5 s hidden before showing again.
        yield return new WaitForSeconds(pauseTime / 2f);

        if (feedbackParent != null)
            feedbackParent.gameObject.SetActiveSafe(false);

        if (transform != null)
            transform.position = afterPausPosition;

        yield return new WaitForSeconds(pauseTime / 2f);

        if (feedbackParent != null)
            feedbackParent.gameObject.SetActiveSafe(true);

        paused = false;
    }
}
