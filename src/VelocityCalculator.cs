/*
 * Estimates this object's speed each frame as the distance moved since the last frame divided by
 * Time.deltaTime. For example, 0.5 units in 0.02 s gives 25; NormalizedVelocity divides by
 * maxMagnitude and clamps the result into 0..1.
 */
using UnityEngine;

public class VelocityCalculator : MonoBehaviour
{
    [SerializeField]
    private float maxMagnitude;

    public float velocityMagnitude;

    private Vector3 previousPosition;

    public float NormalizedVelocity => Mathf.Clamp01(velocityMagnitude / maxMagnitude);

    private void Update()
    {
        Vector3 v = Vector3.zero;

        if (Time.deltaTime > 0)
        {
            v = (this.transform.position - this.previousPosition) / Time.deltaTime;
            this.velocityMagnitude = v.magnitude;
        }
        else
        {
            this.velocityMagnitude = 0;
        }

        this.previousPosition = this.transform.position;
    }
}
