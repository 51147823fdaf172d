/*
 * Base for option pages in the settings menu: closing a page closes the whole parent Settings,
 * which is found once and cached, and Save and Load are empty hooks.
 */
using UnityEngine;

public class OptionsMenuBox : MenuBox
{
    protected Settings settings;

    public override void Close()
    {
        if (settings == null)
        {
            settings = GetComponentInParent<Settings>();
        }

        settings.Close();
    }

    public virtual void Save(RGD_Settings settings)
    {

    }

    public virtual void Load(RGD_Settings settings)
    {

    }
}
