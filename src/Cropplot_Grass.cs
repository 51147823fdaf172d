/*
 * Grass crop plot that joins the tile bitmask system, so its mesh matches neighbouring tiles. It
 * also tints its second material from slot watering. Placement registers the tile and subscribes
 * to mesh changes, and destruction undoes both. Both handlers write to material index 1 through
 * one shared property block.
 */
using Sirenix.Serialization;
using UnityEngine;

public class Cropplot_Grass : Cropplot
{
    [SerializeField]
    private BitmaskTile bitmaskTile;
    [SerializeField]
    private Renderer grassPlotRenderer;
    private MaterialPropertyBlock materialProp;

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The tile is removed before its neighbours refresh, so they rebuild without this plot.
        TileBitmaskManager.RemoveTile(bitmaskTile);
        if (bitmaskTile != null)
        {
            bitmaskTile.RefreshNeighbours();
            bitmaskTile.OnMeshChange -= OnBitmaskTileMeshChange;
        }
    }

    private void OnBitmaskTileMeshChange()
    {
        if (materialProp == null)
        {
            materialProp = new MaterialPropertyBlock();
        }

        // Index 1 limits the change to the renderer's second material.
        grassPlotRenderer.GetPropertyBlock(materialProp, 1);
        // The plot's Y rotation is passed to the shader, so the grass texture turns with the tile.
        materialProp.SetFloat("_UVRotation", transform.localEulerAngles.y);
        grassPlotRenderer.SetPropertyBlock(materialProp, 1);
    }

    private void OnSlotWaterChange(bool hasWater)
    {
        if (materialProp == null)
        {
            materialProp = new MaterialPropertyBlock();
        }

        grassPlotRenderer.GetPropertyBlock(materialProp, 1);
        // A dry value of 1 shows unwatered soil, and 0 shows watered soil.
        materialProp.SetFloat("_Dry", hasWater ? 0 : 1);
        grassPlotRenderer.SetPropertyBlock(materialProp, 1);
    }

    public override Plant PlantSeed(Plant plantPrefab, uint plantObjectIndex, bool waterCropAswell, int slotIndex = -1)
    {
        Plant plant = base.PlantSeed(plantPrefab, plantObjectIndex, waterCropAswell, slotIndex);
        // Subscribes to the slot that the base class picked for the new plant, so later watering
        // changes reach this plot.
        plantationSlots[plant.plantationSlotIndex].OnWaterChange += OnSlotWaterChange;

        MeshFilter meshFilter = plant.transform.GetChild(0).GetComponent<MeshFilter>();
        // The plant's first child mesh takes slot 1 in the tile's mesh list.
        bitmaskTile.meshFilters[1] = meshFilter;  
        return plant;
    }

    public override void OnFinishPlacementLate()
    {
        base.OnFinishPlacementLate();
        // The tile is registered first, then the handler is attached, then the tile is refreshed
        // with this plot in the manager.
        TileBitmaskManager.AddTile(bitmaskTile);
        bitmaskTile.OnMeshChange += OnBitmaskTileMeshChange;
        bitmaskTile.Refresh(true);
    }
}
