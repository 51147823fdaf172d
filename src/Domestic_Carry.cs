/*
 * Adds pet renaming to carrying: while carried, a name-tag writer shows a rename prompt and checks
 * for rename input.
 */
using UnityEngine;

public class Domestic_Carry : Carry
{
    public TrophyTextwriter nameTagWriter;

    protected override void HandleBeingCarried()
    {
        base.HandleBeingCarried();

        if (nameTagWriter != null)
        {
            nameTagWriter.DisplayRenamePrompt(true, "RenameAnimal", 1, false, "Game/RenamePet");
            nameTagWriter.CheckForInteractInput("RenameAnimal");
        }
    }

    protected override void HandleCarryInput()
    {
        // Returning early stops the base carry input handling from running while the name is being
        // edited.
        if (nameTagWriter != null && nameTagWriter.GetIsBeingEdited())
        {
            return;
        }

        base.HandleCarryInput();
    }
}
