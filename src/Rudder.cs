/*
 * Sets the yaw of the given transform to an absolute local angle, keeping its other axes.
 */
using UnityEngine;

public class Rudder : MonoBehaviour
{
    [SerializeField] Transform transformToRotate;

    public void SetRotation(float rotation)
    {
        Vector3 euler = transformToRotate.localEulerAngles;

        euler.y = rotation;
        transformToRotate.localEulerAngles = euler;
    }
}
