/*
 * Switches between two object groups on the shared water clock. Each frame Update passes the
 * network water time into the base interval logic, and that logic calls the activate and
 * deactivate overrides. Activating shows group one, hides group two and plays group one's sound at
 * the sound anchor. Deactivating does the reverse.
 */
using FMODUnity;
using UnityEngine;

public class Intervaller_GameObjectToggler : Intervaller
{
    [SerializeField] private GameObject stateOneParent;
    [SerializeField] private GameObject stateTwoParent;
    [SerializeField] private Transform soundPositionParent;

    [SerializeField, FMODUnity.EventRef] private string eventRef_stateOneOn;
    [SerializeField, FMODUnity.EventRef] private string eventRef_stateTwoOn;

    Network_Water water;

    private void Start()
    {
        // The water is looked up only once. If it is missing at Start, Update never advances the
        // interval.
        water = ComponentManager<Network_Water>.Value;
    }
    private void Update()
    {
        if (water != null)
        {
            DoUpdate(water.WaterTime);
        }
    }

    protected override void ActivateInterval()
    {
        base.ActivateInterval();

        if (stateOneParent != null)
        {   
            stateOneParent.SetActiveSafe(true);
            // The sound position is read from soundPositionParent whenever stateOneParent is set,
            // so that anchor has to be assigned along with either group.
            RuntimeManager.PlayOneShotSafe(eventRef_stateOneOn, soundPositionParent.position);
        }

        if (stateTwoParent != null)
        {
            stateTwoParent.SetActiveSafe(false);
        }
    }

    protected override void DeActivateInterval()
    {
        base.DeActivateInterval();

        if (stateOneParent != null)
        {
            stateOneParent.SetActiveSafe(false);
        }

        if (stateTwoParent != null)
        {
            stateTwoParent.SetActiveSafe(true);
            RuntimeManager.PlayOneShotSafe(eventRef_stateTwoOn, soundPositionParent.position);
        }
    }
}
