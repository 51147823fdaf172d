/*
 * Save record for a text writer. It holds a text and a block object index, writes both under named
 * keys and reads them back by key, and can push the stored text into a TextWriterObject.
 */
using Steamworks;
using System.Runtime.Serialization;
using UnityEngine;

public class RGDTextwriter : RGD
{
    public string text;

    public uint blockObjectIndex;

    /// <summary>
    /// The copy constructor takes only the text from the source record, and the record sorts as a
    /// late block entry.
    /// </summary>
    public RGDTextwriter(RGDType p_type, RGDTextwriter p_textWriter) : base(p_type, RGDSortingOrder.Block_Late)
    {
        string text = p_textWriter.text;
        this.text = text;
    }
    public void RestoreTextWriter(TextWriterObject p_textWriter)
    {
        if (p_textWriter != null)
        {
            p_textWriter.SetText(this.text, true);
        }
    }
    #region Serializing
    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("Text", text);
        info.AddValue("BlockObjectIndex", blockObjectIndex);
    }
    public RGDTextwriter(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        // Entries are read by name, so their order does not matter and unknown names are ignored;
        // the keys must match the ones written in GetObjectData.
        SerializationInfoEnumerator enumerator = info.GetEnumerator();
        while (enumerator.MoveNext())
        {
            switch (enumerator.Name)
            {
                case "Text":
                    this.text = (string)enumerator.Value;
                    break;
                case "BlockObjectIndex":
                    this.blockObjectIndex = (uint)enumerator.Value;
                    break;
            }
        }
    }
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        this.text = string.Empty;
        this.blockObjectIndex = 0;
    }
    #endregion
}
