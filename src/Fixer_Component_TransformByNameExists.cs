/*
 * Fails when any transform returned for the target has the configured text anywhere in its name,
 * compared ignoring case, and logs each hit with the landmark's name. DoFix reports false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Fixer_Component_TransformByNameExists : Fixer_Component_ABS
{
    /// <summary>
    /// Set only through the constructor; the class has no parameterless constructor.
    /// </summary>
    string name;
    public Fixer_Component_TransformByNameExists(string name)
    {
        this.name = name;
    }
    public override bool DoCheck(Transform target)
    {
        ///tt_plants MUST NOT MOVE THIS IS BAD FOR SAVE GAMES (savegames are saved via a plant ID for each plant in the game)

        var allPlants = new List<Transform>();

        target.GetComponentsInChildrenRecursively<Transform>(ref allPlants);


        bool good = true;
        foreach (var plant in allPlants)
        {
            if (plant.name.Contains(name, System.StringComparison.OrdinalIgnoreCase))
            {
                good = false;
                Debug.Log(plant + " " + plant.name + " has " + name  +" in it on landmark " + target.transform.name);
            }
        }

        return good;
    }

    public override bool DoFix(Transform target)
    {
        return false;
    }
}
