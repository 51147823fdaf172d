/*
 * Turns a clock hand each frame so its z angle follows the sky controller's hour on a 12-hour
 * dial.
 */
using UnityEngine;
using UnityEngine.AzureSky;

public class Clock : MonoBehaviour
{
    [SerializeField]
    private Transform pointer;
    /// <summary>
    /// Static, so the controller lookup is shared by every clock and done only while it is still
    /// null.
    /// </summary>
    private static AzureSkyController skyController;

    private void Start()
    {
        if (skyController == null)
        {
            skyController = ComponentManager<AzureSkyController>.Value;
        }
    }

    private void Update()
    {
        Vector3 euler = pointer.localEulerAngles;
        euler.z = GetTimeRotation();
        pointer.localEulerAngles = euler;
    }

    private float GetTimeRotation()
    {
        if (skyController == null)
        {
            return 0;
        }
        // Hours above 12 fold onto the dial at 30 degrees each: 15.5 becomes 3.5, giving 105
        // degrees, and 12 gives 360, which looks the same as 0.
        float hour = skyController.timeOfDay.hour;
        if (hour > 12)
        {
            hour -= 12;
        }
        return hour * 30;
    }
}
