/*
 * Verifies how a landmark's LandmarkEntitySpawners are wired to LandmarkEntityCollections. Spawner
 * indices must be distinct within each collection, and each collection's spawners array must match
 * the count of spawners beneath it. The total listed across all collections must equal the
 * spawners found under the target. Every failure is logged and folded into one result rather than
 * stopping at the first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Fixer_Component_LandmarkEntityCollection : Fixer_Component_ABS
{
    public override bool DoCheck(Transform target)
    {
        var success = true;

        //get all collections
        var collections = target.GetComponentsInChildren<LandmarkEntityCollection>(true);

        List<LandmarkEntitySpawner> spawnercollection_list_cache = new List<LandmarkEntitySpawner>();
        // Unlike the collections search, this one skips inactive objects, so an inactive spawner
        // listed in a collection makes the two totals differ.
        List<LandmarkEntitySpawner> all_spawners_underneath = target.GetComponentsInChildren<LandmarkEntitySpawner>().ToList();

        if (collections != null)
        {
            foreach (var col in collections)
            {
                foreach (var spawner in col.spawners)
                {
                    spawnercollection_list_cache.Add(spawner);

                    // Every pair is visited twice, so one duplicate index logs two errors.
                    foreach (var other in col.spawners)
                    {
                        if (spawner == other)
                            continue;

                        if (spawner.spawnerIndex == other.spawnerIndex)
                        {
                            Debug.LogError("Spawners have the same spawner Index:" + spawner.transform.name + ":" + other.transform.name + "Index: " + spawner.spawnerIndex);
                            success = false;
                        }
                    }

                }

                /// Do spawners match the one given in the collections
                if (!DoesCollectionHaveAllSpawners(target, col))
                {
                    success = false;
                }
            }
        }

        ///check collection

        if (spawnercollection_list_cache.Count != all_spawners_underneath.Count)
        {
            success = false ;
            Debug.Log(spawnercollection_list_cache.Count + " " + all_spawners_underneath.Count);

            string buffer = "Some spawners underneath " + target.transform.name + " is not connected to a landmark entity spawner collection";

            foreach (var spawnerthing in all_spawners_underneath)
            {


                if (spawnercollection_list_cache.Contains(spawnerthing) == false)
                {
                    buffer += spawnerthing.name;
                }
            }

            Debug.Log(buffer);
        }



        return success;
    }

    public override bool DoFix(Transform target)
    {
        return true;
    }


   

    bool DoesCollectionHaveAllSpawners(Transform parentSceneRoot, LandmarkEntityCollection collection)
    {
        var actualSpawners = collection.spawners.Length;
        // Counts active spawners anywhere beneath the collection, nested ones included.
        var childSpawners = GetChildSpawners(collection.transform).Length;

        if (actualSpawners != childSpawners)
        {
            Debug.LogError(parentSceneRoot.name
                + " : " + collection.transform.name
                + " has unconnected spawners spawner count: " + actualSpawners
                + "collection children count : " + childSpawners);
            return false;
        }

        return true;
    }

    LandmarkEntitySpawner[] GetChildSpawners(Transform target)
    {
        return target.GetComponentsInChildren<LandmarkEntitySpawner>();
    }
}
