/*
 * Turns a pointer transform smoothly toward a target angle around one local axis, keeping the
 * other two axes at their Awake values. Callers set the target directly in degrees or as a 0 to 1
 * fraction, and LateUpdate eases the pointer a little closer each frame.
 */
using UnityEngine;

public class Gauge : MonoBehaviour
{
    [SerializeField] private float pointerMinAngle = 270f;
    [SerializeField] private float pointerMaxAngle = 0f;
    [SerializeField] private Axis rotationAxis = Axis.Z;

    [SerializeField] private Transform fuelGaugeMeter = null;

    private float fuelGaugeCurrentAngle;
    private float fuelGaugeTargetAngle = 122;

    private Vector3 startAngle;

    private void Awake()
    {
        // Captured once so the axes that are not turned keep their authored rotation.
        startAngle = fuelGaugeMeter.localEulerAngles;
        // The pointer starts at the empty position with no motion pending.
        fuelGaugeCurrentAngle = pointerMinAngle;
        fuelGaugeTargetAngle = fuelGaugeCurrentAngle;
    }

    private void LateUpdate()
    {
        LerpGauge();
    }

    /// <summary> Map the value (0-1) to gauge targetAngle </summary>
    public void MapToGaugeTargetAngle(float toValue)
    {
        // 0 value = empty
        // 1 value = full
        float _angle = Helper.MapValue(0, 1, toValue, pointerMinAngle, pointerMaxAngle);
        SetTargetAngle(_angle);
    }

    /// <summary> In inspector degrees </summary>
    public void SetTargetAngle(float angle)
    {
        fuelGaugeTargetAngle = angle;
    }

    private void LerpGauge()
    {
        if (fuelGaugeMeter == null)
            return;

        // Easing stops once the pointer is within 0.1 degrees, so a settled pointer no longer
        // writes its rotation.
        if (Mathf.Abs(fuelGaugeCurrentAngle - fuelGaugeTargetAngle) > 0.1f)
        {
            // Covers deltaTime*3 of the remaining gap: at 60 fps, moving from 270 toward 0 goes to
            // 256.5, and the steps shrink as it nears the target.
            fuelGaugeCurrentAngle = Mathf.Lerp(fuelGaugeCurrentAngle, fuelGaugeTargetAngle, Time.deltaTime * 3);

            switch (rotationAxis)
            {
                case Axis.X:
                    fuelGaugeMeter.localEulerAngles = new Vector3(fuelGaugeCurrentAngle, startAngle.y, startAngle.z);
                    break;
                case Axis.Y:
                    fuelGaugeMeter.localEulerAngles = new Vector3(startAngle.x, fuelGaugeCurrentAngle, startAngle.z);
                    break;
                case Axis.Z:
                    fuelGaugeMeter.localEulerAngles = new Vector3(startAngle.x, startAngle.y, fuelGaugeCurrentAngle);
                    break;
            }
        }
    }
}
