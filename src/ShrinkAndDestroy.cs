/*
 * After a wait, scales the object from startScale to endScale over a set time. It then disables
 * itself, raises OnShrinkComplete and, if destroyAtEnd is set, destroys the object. Nothing
 * happens until Initialize has been called.
 */
using System;
using UnityEngine;

public class ShrinkAndDestroy : MonoBehaviour
{
    public Action OnShrinkComplete;

    [HideInInspector] public float waitTimer;

    [HideInInspector] public float totalWaitTime;

    [HideInInspector] public float shrinkTimer;

    [HideInInspector] public float totalShrinkTime;

    [HideInInspector] public Vector3 startScale;

    [HideInInspector] public Vector3 endScale;

    public bool destroyAtEnd = true;

    private bool initialized;
    /// <summary>
    /// The shrink time still left. During the wait it equals the full totalShrinkTime.
    /// </summary>
    public float LifeTime => totalShrinkTime - shrinkTimer;

    private void Update()
    {
        // Both timers pause while the object is inactive.
        if (!initialized || !gameObject.activeInHierarchy) return;

        if (waitTimer < totalWaitTime)
        {
            waitTimer += Time.deltaTime;
            return;
        }

        if (shrinkTimer < totalShrinkTime) shrinkTimer += Time.deltaTime;

        // For example, totalShrinkTime 2 and shrinkTimer 0.5 give t = 0.25. The last frame can
        // push shrinkTimer past the total, and Clamp01 caps t at 1.
        var t = Mathf.Clamp01(shrinkTimer / totalShrinkTime);
        transform.localScale = Vector3.Lerp(startScale, endScale, t);

        // The exact comparison works because Clamp01 returns exactly 1 once shrinkTimer has
        // reached the total.
        if (t == 1.0f)
        {
            enabled = false;
            if (OnShrinkComplete != null)
                OnShrinkComplete();
            if (destroyAtEnd)
                Destroy(gameObject);
        }
    }

    public void Initialize(Vector3 startScale, Vector3 endScale, float totalWaitTime, float totalShrinkTime)
    {
        initialized = true;
        this.startScale = startScale;
        this.endScale = endScale;
        this.totalShrinkTime = totalShrinkTime;
        this.totalWaitTime = totalWaitTime;
        // Applies startScale at once, so the object does not show its old size during the wait.
        transform.localScale = startScale;
    }
}
