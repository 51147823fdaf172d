/*
 * Holds a stat clamped between zero and Max, with a 0 to 1 normalized view. Every write to Value
 * passes the signed change to the virtual ChangeValue, so subclasses can react to rises and falls.
 * Awake sets Max from maxValue before applying startValue, so the start value is clamped to that
 * maximum.
 */
using UnityEngine;

public class Stat : MonoBehaviour
{
    [SerializeField]
    private float maxValue = 100f;

    [SerializeField]
    private float startValue = 100f;

    [SerializeField]
    private float max;

    [SerializeField]
    private float value;

    public float Max => max;

    public float Value
    {
        get
        {
            return value;
        }
        set
        {
            float diff = value - this.value;
            ChangeValue(diff, value);
        }
    }

    public float NormalValue
    {
        get
        {
            return Value / Max;
        }
        set
        {
            // The input is clamped to 0..1 first; 0.5 with Max 100 sets Value to 50.
            value = Mathf.Clamp(value, 0f, 1f);
            Value = Max * value;
        }
    }

    public bool MeetsWellBeing => NormalValue >= Stat_WellBeing.WellBeingLimit;

    public bool IsZero => NormalValue <= 0f;

    protected virtual void Awake()
    {
        SetMaxValue(maxValue);
        Value = startValue;
    }

    public void SetToMaxValue()
    {
        Value = Max;
    }

    public void SetMaxValue(float newMax)
    {
        max = newMax;
    }

    protected virtual void ChangeValue(float diff, float newValue)
    {
        value = Mathf.Clamp(newValue, 0f, Max);
    }
}
