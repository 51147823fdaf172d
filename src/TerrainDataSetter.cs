/*
 * Puts a different TerrainData asset on a Terrain and on its TerrainCollider, so the drawn ground
 * and the collision use the same heights.
 */
using UnityEngine;

public class TerrainDataSetter : MonoBehaviour
{
    public TerrainData data;
    public Terrain terrain;

    public void ApplyData()
    {
        if (data == null)
        {
            Debug.Log("Can't apply data because data reference is not set");
            return;
        }

        if (terrain == null)
        {
            Debug.Log("Can't apply data because terrain reference is not set");
            return;
        }

        terrain.terrainData = data;
        var col = terrain.GetComponent<TerrainCollider>();
        if (col != null) col.terrainData = data;
    }

    /// <summary>
    /// Falls back to a Terrain on the same object only when none has been assigned.
    /// </summary>
    private void OnEnable()
    {
        var t = GetComponent<Terrain>();
        if (terrain == null && t != null) terrain = t;
    }
}
