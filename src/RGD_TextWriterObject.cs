/*
 * Saves a text writer object's text together with that object's own ObjectIndex, and sets the text
 * back on a live object when restored. The index is serialized under the key "BlockObjectIndex".
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

#pragma warning disable 649
[Serializable]
public class RGD_TextWriterObject : RGD
{
    public string text;
    public uint connectedObjectIndex;

    /// <summary>
    /// The sorting order is always TextWriterObjects, whatever type is passed in.
    /// </summary>
    public RGD_TextWriterObject(RGDType type, TextWriterObject textWriterObj) : base(type, RGDSortingOrder.TextWriterObjects)
    {
        text = textWriterObj.GetText();
        connectedObjectIndex = textWriterObj.ObjectIndex;
    }

    public void RestoreTextWriterObject(TextWriterObject textWriterObject)
    {
        // A null target is skipped without logging.
        if (textWriterObject != null)
        {
            textWriterObject.SetText(text, false);
        }
    }

    #region Serialization Overrides

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("Text", text);
        info.AddValue("BlockObjectIndex", connectedObjectIndex);
    }

    public RGD_TextWriterObject(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();

        while (sie.MoveNext())
        {
            SerializationEntry e = sie.Current;

            switch (e.Name)
            {
                case "Text":
                    text = (string)e.Value;
                    break;
                case "BlockObjectIndex":
                    // Unboxing with a direct cast needs the boxed value to be exactly a uint. A
                    // boxed int here throws InvalidCastException.
                    connectedObjectIndex = (uint)e.Value;
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        // Text defaults to string.Empty, not null.
        text = string.Empty;
        connectedObjectIndex = 0;
    }
    #endregion
}
