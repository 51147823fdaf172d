/*
 * Base for single checks: DoCheck passes or fails a target, and DoFix repairs it.
 */
using UnityEngine;

/// <summary>
/// An component for the fixers
/// </summary>
public abstract class Fixer_Component_ABS 
{
    public abstract bool DoFix(Transform target);
    public abstract bool DoCheck(Transform target);
}
