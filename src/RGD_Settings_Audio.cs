/*
 * Holds audio settings as six volume levels and a music rate dropdown index, saved and restored
 * through the ISerializable pattern under fixed key names. A new instance starts from the
 * defaults. A deserialized instance takes the keys it finds in the stream.
 */
using UnityEngine;
using System.Runtime.Serialization;

[System.Serializable]
public class RGD_Settings_Audio : SerializableBehaviour
{
    public float masterVolume;
    public float musicVolume;
    public float ambienceVolume;
    public float sfxVolume;
    public float uiVolume;
    public float notebookVolume;
    public int musicRateDropdownIndex;

    public RGD_Settings_Audio()
    {
        this.SetDefaults(default(StreamingContext));
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);

        // Key strings differ from field names, for example SFXVolume and MusicRateDropdown, and
        // must match the cases in the deserializing constructor exactly.
        info.AddValue("MasterVolume", masterVolume);
        info.AddValue("MusicVolume", musicVolume);
        info.AddValue("AmbienceVolume", ambienceVolume);
        info.AddValue("SFXVolume", sfxVolume);
        info.AddValue("UIVolume", uiVolume);
        info.AddValue("NotebookVolume", notebookVolume);
        info.AddValue("MusicRateDropdown", musicRateDropdownIndex);
    }

    public RGD_Settings_Audio(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        // Entries are matched by name, so their order does not matter; unknown names are ignored,
        // and absent ones leave the field unchanged.
        foreach (SerializationEntry entry in info)
        {
            switch (entry.Name)
            {
                case "MasterVolume":
                    // Unboxing needs the stored value to be exactly a float; any other boxed type
                    // throws InvalidCastException.
                    masterVolume = (float)entry.Value;
                    break;
                case "MusicVolume":
                    musicVolume = (float)entry.Value;
                    break;
                case "AmbienceVolume":
                    ambienceVolume = (float)entry.Value;
                    break;
                case "SFXVolume":
                    sfxVolume = (float)entry.Value;
                    break;
                case "UIVolume":
                    uiVolume = (float)entry.Value;
                    break;
                case "NotebookVolume":
                    notebookVolume = (float)entry.Value;
                    break;
                case "MusicRateDropdown":
                    musicRateDropdownIndex = (int)entry.Value;
                    break;
                default:
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        masterVolume = 1;
        musicVolume = 1;
        ambienceVolume = 1;
        sfxVolume = 1;
        uiVolume = 1;
        notebookVolume = 1;
        musicRateDropdownIndex = 3;
    }
}
