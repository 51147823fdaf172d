/*
 * A stat that drains over time and refills gradually after consumption, mirrored into statTarget.
 * The Consume methods raise statTarget at once and set Consuming. HandleValue then lerps Value
 * from startConsumeValue toward statTarget over consumeTime seconds; when not consuming, Value
 * drains and statTarget is set to match. Any decrease also lowers statTarget and the lerp start,
 * so a loss taken mid-consumption is kept.
 */
using UnityEngine;

public class Stat_Consumable : Stat_Target
{
    private bool _consuming;

    [SerializeField]
    private float lostPerSecondDefault = 0.11f;

    [Header("Consumable settings")]
    public bool autoHandle = true;

    [HideInInspector]
    public float timer;

    [HideInInspector]
    public float startConsumeValue;

    [SerializeField]
    private float consumeTime = 20f;

    [SerializeField]
    private YieldManipulator rawManipulator;

    [SerializeField]
    private YieldManipulator cookedManipulator;

    public bool Consuming
    {
        get
        {
            return _consuming;
        }
        set
        {
            _consuming = value;
        }
    }

    /// <summary>
    /// Every consumable's drain is scaled by the game mode's thirst rate multiplier.
    /// </summary>
    public float LostPerSecond => lostPerSecondDefault * GameModeValueManager.GetCurrentGameModeValue().nourishmentVariables.thirstDecrementRateMultiplier;

    private void Update()
    {
        if (!GameModeValueManager.IsPlayerInvurnerable && autoHandle)
        {
            HandleValue();
        }
    }

    private void OnValidate()
    {
        // Unity runs this when the component is edited in the inspector; it refreshes each final
        // yield from its manipulator's crave percent.
        rawManipulator.finalYield = rawManipulator.baseYield * rawManipulator.GetValue(rawManipulator.cravePercent);
        cookedManipulator.finalYield = cookedManipulator.baseYield * cookedManipulator.GetValue(cookedManipulator.cravePercent);
    }

    public void HandleValue()
    {
        if (Consuming)
        {
            timer += Time.deltaTime / consumeTime;
            Value = Mathf.Lerp(startConsumeValue, statTarget.Value, timer);
            // Lerp clamps timer at 1, so the exact match is reached at the latest once consumeTime
            // seconds have passed.
            if (Value == statTarget.Value)
            {
                Consuming = false;
            }
        }
        else
        {
            float lostPerSecond = LostPerSecond;
            Value -= Time.deltaTime * lostPerSecond;
            statTarget.Value = Value;
        }
    }

    protected override void ChangeValue(float diff, float newValue)
    {
        base.ChangeValue(diff, newValue);
        if (diff < 0f)
        {
            statTarget.Value += diff;
            if (Consuming)
            {
                startConsumeValue += diff;
            }
        }
    }

    public void Consume(float yield)
    {
        if (yield > 0f)
        {
            Consuming = true;
            startConsumeValue = Value;
            timer = 0f;
            statTarget.Value += yield;
        }
        else
        {
            Value += yield;
            statTarget.Value = Value;
        }
    }

    public void ConsumeWithManipulatorCurve(float yield, bool isRaw)
    {
        if (yield < 0f)
        {
            Value += yield;
            statTarget.Value = Value;
            return;
        }
        Consuming = true;
        startConsumeValue = Value;
        timer = 0f;
        // The curve is sampled at the target's current fill, so the same yield adds a different
        // amount depending on how full the stat already is.
        float num = (isRaw ? rawManipulator.GetValue(statTarget.NormalValue) : cookedManipulator.GetValue(statTarget.NormalValue));
        float num2 = yield;
        statTarget.Value += num2 * num;
    }
}
