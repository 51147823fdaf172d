/*
 * Returns the water surface height at a point's x and z plus a fixed offset, using a static water
 * reference that is found lazily and cleared when the main scene starts changing. A NaN height is
 * reported as 0.
 */
using UnityEngine;
using UltimateWater;

public class WaterPointGetter : MonoBehaviour, SceneEventInterface
{
    private static Water water;

    public float offset;

    // Start is called before the first frame update
    void Start()
    {
        if (water == null) {
            water = FindObjectOfType<Water>();
        }
    }

    void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent) {
        if (sceneEvent == SceneEvent.ChangingMainSceneStart)
            water = null;
    }

    public float GetWaterPoint(Vector3 origin)
    {
        if (water == null) {
            water = FindObjectOfType<Water>();
        }

        float waterPoint = water.GetHeightAt(origin.x, origin.z, water.Time) + offset;
        if (float.IsNaN(waterPoint))
            return 0;

        return waterPoint;
    }
}
