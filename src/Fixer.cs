/*
 * Abstract scene component for running check and fix passes, with subclasses supplying their
 * Fixer_Component_ABS checks through Fixers. Unless a subclass overrides them, DoChecks returns
 * true and DoFixes does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Add this to the scene to verify checks or create fixes on all transforms recursively
/// Make a new class with each quest and extend this to accomplish this
/// </summary>
public abstract class Fixer : MonoBehaviour
{
    List<Fixer_Component_ABS> all_fixers = new List<Fixer_Component_ABS>();

    protected abstract List<Fixer_Component_ABS> Fixers { get; }

    protected virtual void Awake()
    {
    }


    /// <summary>
    /// Does fixes, if any is found
    /// </summary>
    public virtual void DoFixes()
    {
       

    }

    /// <summary>
    /// Returns a true false on if the verification process was a success
    /// </summary>
    public virtual bool DoChecks()
    {
        
        return true;
    }


}
