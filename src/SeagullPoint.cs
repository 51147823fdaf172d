/*
 * Circles the point about the world up axis around its parent's position. Speed and direction are
 * picked at random once in Start, and the point stays still while it has no parent.
 */
using System;
using UnityEngine;

public class SeagullPoint : MonoBehaviour
{
    [SerializeField] private Interval_Float rotationSpeedInterval;
    [SerializeField] private float rotationSpeed;
    [SerializeField] private int directionModifier;

    private void Start()
    {
        this.directionModifier = UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1;

        this.rotationSpeed = this.rotationSpeedInterval.GetRandomValue();
    }

    private void Update()
    {
        // RotateAround takes degrees, so this is degrees per second, and its sign sets the
        // direction.
        float rotation = this.rotationSpeed * this.directionModifier;

        if(this.transform.parent != null)
        {
            this.transform.RotateAround(this.transform.parent.position, Vector3.up, rotation * Time.deltaTime);
        }
    }
}
