/*
 * Health stat with a full heal, time-based regeneration and a check for zero.
 */
using UnityEngine;

public class Stat_Health : Stat_Target
{
    [SerializeField]
    private float regenPerSecond;

    public void Heal()
    {
        Value = Max;
    }

    public void Regenerate()
    {
        // Regeneration is tripled below the well-being limit, e.g. regenPerSecond 1 gives 3 per
        // second.
        int multiplier = (MeetsWellBeing ? 1 : 3);
        Value += regenPerSecond * multiplier * Time.deltaTime;
    }

    public bool IsDead()
    {
        return Value <= 0f;
    }

    protected override void ChangeValue(float diff, float newValue)
    {
        base.ChangeValue(diff, newValue);
    }
}
