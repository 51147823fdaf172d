/*
 * Shows the page, then enables the character object matching the local player's model index, or
 * hides all of them when no local player or character settings are found.
 */
using UnityEngine;

public class NoteBookPage_CharacterSpecific : NoteBookPage
{
    [SerializeField]
    private ObjectEnabler characterEnabler;

    private Network_Player localPlayer;

    public override void SetPageActive(bool value)
    {
        base.SetPageActive(value);

        if (localPlayer == null)
            localPlayer = ComponentManager<Network_Player>.Value;

        if ( localPlayer != null && localPlayer.characterSettings != null)
        {
            characterEnabler.ActivateIndex(localPlayer.characterSettings.ModelIndex, true);
        }
        else
        {
            characterEnabler.DeactivateAllObject();
        }
    }
}
