/*
 * Spreads decoration objects at interior points of the extruder's path, either a fixed number or a
 * number derived from path length, and keeps them under one child named PrefabPlacerDecorations.
 * Each generation reseeds the random generator from seed, destroys that child with everything in
 * it, then places new clones at the path's position and rotation. Which prefab is used comes from
 * the prefabs list, picked at random or in list order.
 */
using UnityEngine;

using System;

/// <summary>
/// component script that generates prefabs along the extrude mesh script path
/// </summary>
public class ExtrudeMeshComponent_PrefabPlacer : ExtrudeMeshComponent
{
    [SerializeField] GenerationType generationMode = GenerationType.AmountPerMeter;
    //generation amount
    [SerializeField] int amountOfPrefabs = 1;
    [SerializeField] float amountPerMeter = 0.5f;

    [SerializeField] float scale = 1f;
    [SerializeField] bool inheritsShapeScale = true;

    [SerializeField] SelectPrefabType prefabMode;
    [SerializeField] Randomizer prefabs = new Randomizer();

    //random generation
    [SerializeField] int seed;
    /// <summary>
    /// Recreated from seed on every generation, so the same seed gives the same random picks each
    /// time.
    /// </summary>
    System.Random random;
    /// <summary>
    /// Not reset between generations, so list order carries on from where the previous run stopped.
    /// </summary>
    uint lastUsedPrefabIndex;

    private void RandomizeSeed()
    {
        seed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
    }

    protected override void OnExtrudeMeshGenerate()
    {
        GeneratePrefabs();
    }

    protected override void OnExtrudeMeshClear()
    {
        base.OnExtrudeMeshClear();

        ClearPrefabs();
    }

    #region PrefabPlacement
    private void GeneratePrefabs()
    {
        random = new System.Random(seed);
        ClearPrefabs();

        switch (generationMode)
        {
            case GenerationType.AmountOfPrefabs:
                GenerateSetAmount();
                break;
            case GenerationType.AmountPerMeter:
                GenerateSetAmountMeter();
                break;
            default:
                break;
        }
    }

    private void ClearPrefabs()
    {
        // GetDecorationParent creates the holder when absent, so this always ends with no holder
        // and no decorations.
        Transform decorationParent = GetDecorationParent();
        if (decorationParent != null)
        {
            DestroyImmediate(decorationParent.gameObject);
        }
    }

    /// <summary>
    /// generates amount of prefabs set
    /// </summary>
    private void GenerateSetAmount()
    {
        // Two is added for the path's ends, which the loop skips, so decorations sit evenly
        // inside: 3 prefabs give count 5, increment 0.25 and t = 0.25, 0.5, 0.75; 0 places
        // nothing.
        int count = amountOfPrefabs + 2;
        float increment = 1f / (count - 1);

        for (int i = 1; i < count - 1; i++)
        {
            float t = i * increment;
            var op = extrudeMeshScript.GetOrientedPoint(t);

            GeneratePrefab(op);
        }
    }

    /// <summary>
    /// generates amount of prefabs based off each meter
    /// </summary>
    private void GenerateSetAmountMeter()
    {
        // Same spacing with the count taken from length: 10 metres at 0.5 per metre floors to 5,
        // count 7, so 5 decorations at t = 1/6 through 5/6.
        int count = Mathf.FloorToInt(extrudeMeshScript.PathLength * amountPerMeter) + 2;
        float increment = 1f / (count - 1);

        for (int i = 1; i < count - 1; i++)
        {
            float t = i * increment;
            var op = extrudeMeshScript.GetOrientedPoint(t);

            GeneratePrefab(op);
        }
    }

    //takes oriented point and generates prefab at position and rotation
    private void GeneratePrefab(ExtrudeMesh.OrientedPoint op)
    {
        var prefab = GetPrefabToSpawn();

        if (prefab == null)
        {
            return;
        }

        GameObject clone = InstantiatePrefab(prefab);
        if (clone == null)
        {
            return;
        }
        var newObj = clone.transform;
        // Each clone looks up the holder by name, so the first clone of a run recreates it after
        // ClearPrefabs removed it.
        newObj.SetParent(GetDecorationParent());
        newObj.position = op.pos;
        newObj.rotation = op.rot;
        newObj.localScale = prefab.transform.localScale * scale * (inheritsShapeScale ? extrudeMeshScript.shapeScale : 1);
    }

    /// <summary>
    /// returns/creates the parent decoration object as the first child.
    /// </summary>
    private Transform GetDecorationParent()
    {
        Transform decorationParent = transform.Find("PrefabPlacerDecorations");

        if (decorationParent == null)
        {
            var obj = new GameObject("PrefabPlacerDecorations");
            decorationParent = obj.transform;
            decorationParent.SetParent(transform);
            decorationParent.SetSiblingIndex(0);
        }

        return decorationParent;
    }

    /// <summary>
    /// returns prefab object that will be generated
    /// </summary>
    private GameObject GetPrefabToSpawn()
    {
        switch (prefabMode)
        {
            case SelectPrefabType.Randomize:
                return prefabs.GetRandomItem<GameObject>(random);

            case SelectPrefabType.InPrefabListOrder:
                var prefab = prefabs.GetItemByIndex<GameObject>(lastUsedPrefabIndex);

                // Mathf.Repeat wraps the index: with 3 prefabs it runs 0, 1, 2, 0.
                lastUsedPrefabIndex = (uint)Mathf.Repeat(lastUsedPrefabIndex + 1, prefabs.GetItemCount());

                return prefab;

            default:
                return null; 
        }
    }

    private bool IsGenerationModeSetAmount()
    {
        // These checks also require an assigned extruder, not only the matching mode.
        return generationMode == GenerationType.AmountOfPrefabs && extrudeMeshScript != null;
    }

    private bool IsGenerationModeSetAmountMeter()
    {
        return generationMode == GenerationType.AmountPerMeter && extrudeMeshScript != null;
    }

    private bool IsRandomPrefabMode()
    {
        return prefabMode == SelectPrefabType.Randomize && extrudeMeshScript != null;
    }
    #endregion


    //public enums
    public enum GenerationType
    {
        AmountOfPrefabs,
        AmountPerMeter
    }

    public enum SelectPrefabType
    {
        Randomize,
        InPrefabListOrder
    }
}
