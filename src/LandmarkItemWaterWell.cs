/*
 * Saves together with the water well reference; when waterWell is unset, it logs and returns null,
 * so no record is produced.
 */
using UnityEngine;

public class LandmarkItemWaterWell : LandmarkItem
{
    public Landmark_WaterWell waterWell;

    public override RGD_LandmarkItem GetSave()
    {
        if (waterWell == null)
        {
            Debug.Log("Waterwell ref null in landmark item waterwell", gameObject);
            return null;
        }
        return new RGD_LandmarkItem_WaterWell(this, waterWell);
    }
}
