/*
 * Oxygen drains while the controller is fully submerged, is not on a raft parent and is not in an
 * air pillar; otherwise it refills toward Max. Invulnerability keeps it full.
 */
using UnityEngine;

public class Stat_Oxygen : Stat
{
    [SerializeField]
    private float oxygenLostPerSecond = 1f;

    [SerializeField]
    private PersonController personController;

    private void Update()
    {
        if (GameModeValueManager.IsPlayerInvurnerable)
        {
            if (Value != Max)
            {
                Value = Max;
            }
            return;
        }
        if (personController == null)
        {
            return;
        }
        if (personController.SubmersionState != UltimateWater.SubmersionState.Full || personController.HasRaftAsParent || personController.airPillar)
        {
            if (Value != Max)
            {
                // Each frame closes only a fraction of the gap, which never fully shuts, so above
                // 99 percent it snaps to Max.
                Value = Mathf.Lerp(Value, Max, Time.deltaTime);
                if (NormalValue > 0.99f)
                {
                    Value = Max;
                }
            }
        }
        else
        {
            // Bad well-being multiplies the drain rate by the shared oxygen multiplier.
            float num = ((Stat_WellBeing.Factor == WellBeing.Bad) ? (oxygenLostPerSecond * Stat_WellBeing.oxygenLostMultiplier) : oxygenLostPerSecond);
            Value -= num * Time.deltaTime;
        }
    }

    public void SetOxygenLostPerSecond(float perSecond)
    {
        oxygenLostPerSecond = perSecond;
    }

    public float GetOxygenLostPerSecond()
    {
        return oxygenLostPerSecond;
    }
}
