using System.Collections.Generic;


/// <summary>
/// The landmarkfixer for landmarks which are supposed to be floating
/// </summary>
public class FloatingLandmarkFixer : Fixer
{
    protected override List<Fixer_Component_ABS> Fixers
    {
        get => new List<Fixer_Component_ABS>{ };
    }
}
