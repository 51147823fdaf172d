/*
 * Stores whether a door block was open and, on restore, opens the door again if it was.
 */
using System.Runtime.Serialization;

[System.Serializable]
public class RGD_Door : RGD_Block
{
    public bool isOpen;

    /// <summary>
    /// The open state comes from the caller rather than being read from the block.
    /// </summary>
    public RGD_Door(RGDType type, Block block, bool isOpen) : base(type, block)
    {
        this.isOpen = isOpen;
    }

    /// <summary>
    /// Only opening is done: a saved closed state makes no call, leaving the door in whatever state
    /// it is in.
    /// </summary>
    public void Restore(Door door)
    {
        if (isOpen)
        {
            door.Open();
        }
    }
    
    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("Open", isOpen);
    }

    public RGD_Door(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator enumerator = info.GetEnumerator();
        while (enumerator.MoveNext())
        {
            SerializationEntry entry = enumerator.Current;
            switch (entry.Name)
            {
                case "Open":
                    isOpen = (bool) entry.Value;
                    break;
                default:
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        isOpen = false;
    }
}
