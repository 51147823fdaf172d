/*
 * Groups the game settings into five sections and serializes each one as a named entry, so a
 * settings file is read back section by section.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class RGD_Settings : SerializableBehaviour
{
    public RGD_Settings_Controls controls;
    public RGD_Settings_Audio audio;
    public RGD_Settings_Graphics graphics;
    public RGD_Settings_Character character;
    public RGD_Settings_General general;

    public RGD_Settings()
    {
        // The parameterless constructor fills all five sections with fresh default objects.
        SetDefaults(new StreamingContext());
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        // Each section is stored as a whole object under its own name, so each section type must
        // itself be serializable by the formatter used.
        info.AddValue("Controls", controls);
        info.AddValue("Audio", audio);
        info.AddValue("Graphics", graphics);
        info.AddValue("Character", character);
        info.AddValue("General", general);
    }

    public RGD_Settings(SerializationInfo info, StreamingContext sc)
        : base(info, sc)
    {
        // Names are matched one by one: unknown names are ignored, and a section missing from the
        // stream keeps whatever it held before this loop.
        SerializationInfoEnumerator enumerator = info.GetEnumerator();
        while (enumerator.MoveNext())
        {
            SerializationEntry current = enumerator.Current;
            switch (current.Name)
            {
                case "Controls":
                    controls = (RGD_Settings_Controls)current.Value;
                    break;
                case "Audio":
                    audio = (RGD_Settings_Audio)current.Value;
                    break;
                case "Graphics":
                    graphics = (RGD_Settings_Graphics)current.Value;
                    break;
                case "Character":
                    character = (RGD_Settings_Character)current.Value;
                    break;
                case "General":
                    general = (RGD_Settings_General)current.Value;
                    break;
            }
        }
    }

    /// <summary>
    /// Replaces every section with a new default instance after the base defaults are applied.
    /// </summary>
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        controls = new RGD_Settings_Controls();
        audio = new RGD_Settings_Audio();
        graphics = new RGD_Settings_Graphics();
        character = new RGD_Settings_Character();
        general = new RGD_Settings_General();
    }
}
