using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// The landmarkfixer is an inspector component which can optionally be applied to landmark prefabs, detects if the landmark configuration is correct
/// </summary>
public class LandmarkFixer : Fixer
{
    protected override List<Fixer_Component_ABS> Fixers
    {
        get => new List<Fixer_Component_ABS>{ };
    }


    public override void DoFixes()
    {
        foreach (Fixer_Component_ABS fixer in Fixers)
        {
            fixer.DoFix(transform);
        }
    }


    public override bool DoChecks()
    {
        base.DoChecks();

        bool result = true;
        foreach (Fixer_Component_ABS fixer in Fixers)
        {
            if (!fixer.DoCheck(transform))
            {
                result = false;
            }
        }

        return result;
    }
}
