/*
 * Shows a fill level from 0 to 1 by moving a transform along one local axis, mapping the level
 * through localAxisValueInterval. While active, changes animate by coroutine at moveTowardsSpeed
 * units of level per second. When inactive or when asked to be instant, changes apply at once. The
 * filled object can be hidden at zero, and OnFilledCompletely fires when the level moves to
 * exactly 1 from another value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FillContainerComponent : MonoBehaviour
{
    [SerializeField]
    private Axis axisToMove = Axis.Y;
    [SerializeField]
    private Transform transformToMove;
    [SerializeField]
    private Interval_Float localAxisValueInterval;
    [SerializeField]
    private float moveTowardsSpeed = 5;
    [SerializeField]
    private bool disableObjectAtZero = true;
    [SerializeField]
    private float currentNormalizedValue;
    [SerializeField][Range(0, 1)]
    private float startValue = 1;
    public float CurrentNormalizedValue
    {
        get
        {
            return currentNormalizedValue;
        }
        set
        {
            // Fires only on the transition to exactly 1, so setting 1 again does not re-fire. The
            // value is stored before the event so handlers read 1.
            if (currentNormalizedValue != 1 && value == 1)
            {
                currentNormalizedValue = value;
                OnFilledCompletely?.Invoke();
            }
            currentNormalizedValue = value;
        }
    }

    public System.Action OnFilledCompletely;

    private void OnEnable()
    {
        SetYPosition(CurrentNormalizedValue);
    }

    /// <summary>
    /// In the editor, negated axes are folded to their positive axis and All or None to Y, because
    /// SetYPosition handles only X, Y and Z; startValue is then applied instantly.
    /// </summary>
    private void OnValidate()
    {
        if(axisToMove == Axis.NZ)
        {
            axisToMove = Axis.Z;
        }
        if (axisToMove == Axis.NY)
        {
            axisToMove = Axis.Y;
        }
        if (axisToMove == Axis.NX)
        {
            axisToMove = Axis.X;
        }

        if (axisToMove == Axis.All || axisToMove == Axis.None)
        {
            axisToMove = Axis.Y;
        }

        if(CurrentNormalizedValue != startValue)
        {
            SetNormalizedValue(startValue, true);
        }
        
    }

    public void EnableFillGameObject()
    {
        transformToMove.gameObject.SetActiveSafe(true);
    }

    public void DisableFillGameObject()
    {
        transformToMove.gameObject.SetActiveSafe(false);
    }

    public void SetNormalizedValue(float normalizedValue, bool instant = false)
    {
        // A coroutine cannot be started on an inactive object, so inactive or instant updates
        // apply right away.
        if (!gameObject.activeInHierarchy || instant)
        {
            CurrentNormalizedValue = normalizedValue;
            SetYPosition(CurrentNormalizedValue);
            return;
        }

        // This stops any earlier animation so two coroutines do not fight over the value; it also
        // stops any other coroutine running on this component.
        StopAllCoroutines();
        StartCoroutine(SetYPositionCoroutine(normalizedValue));
    }

    private IEnumerator SetYPositionCoroutine(float normalizedValue)
    {
        while(CurrentNormalizedValue != normalizedValue)
        {
            // With speed 5 and deltaTime 0.02 each step is 0.1, so going from 0.3 to 1 takes 7
            // frames. MoveTowards never overshoots, which lets the equality test end the loop.
            CurrentNormalizedValue = Mathf.MoveTowards(CurrentNormalizedValue, normalizedValue, Time.deltaTime * moveTowardsSpeed);
            SetYPosition(CurrentNormalizedValue);
            yield return null;
        }

        CurrentNormalizedValue = normalizedValue;
        SetYPosition(CurrentNormalizedValue);
    }

    private void SetYPosition(float normalizedValue)
    {
        if (transformToMove == null)
        {
            return;
        }

        if (disableObjectAtZero)
        {
            // The object is hidden at a level of 0 or below and shown at any positive level.
            if (normalizedValue > 0)
            {
                EnableFillGameObject();
            }
            else
            {
                DisableFillGameObject();
            }
        }

        Vector3 currentValue = transformToMove.localPosition;
        switch (axisToMove)
        {
            case Axis.X:
                currentValue.x = localAxisValueInterval.GetValueFromNormalized(normalizedValue);

                break;
            case Axis.Y:
                currentValue.y = localAxisValueInterval.GetValueFromNormalized(normalizedValue);
                break;
            case Axis.Z:
                currentValue.z = localAxisValueInterval.GetValueFromNormalized(normalizedValue);
                break;
        }

        transformToMove.localPosition = currentValue;
    }
}
