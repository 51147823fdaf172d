/*
 * Holds the state shared by every block record: local position and rotation, health and max
 * health, damage type, item and object indices, networked indices, and two color and pattern
 * slots. The capturing constructor reads these from a live Block, RestoreBlock writes health and
 * colors back, and GetObjectData with the SerializationInfo constructor move the fields through
 * key/value storage. The reader accepts several key layouts for the same data, so position,
 * rotation, damage type and colors can arrive as vectors, floats, scaled ints or one shared color
 * index. Derived records call these base versions before handling their own keys.
 */
using System;
using System.Runtime.Serialization;
using Sirenix.Serialization;
using UnityEngine;

/// <summary>
/// The base for all block RGD. Parsable to RGD
/// </summary>
[Serializable]
public class RGD_Block : RGD
{
    /// <summary>
    /// Packs the vector into the three float fields x, y and z, which are what GetObjectData
    /// writes; each read builds a fresh Vector3.
    /// </summary>
    public Vector3 LocalBlockPosition
    {
        get { return new Vector3(x, y, z); }
        set
        {
            x = value.x;
            y = value.y;
            z = value.z;
        }
    }
    public float x;
    public float y;
    public float z;

    /// <summary>
    /// Same scheme for the local Euler angles in degrees, kept in q, w and e.
    /// </summary>
    public Vector3 LocalBlockRotation
    {
        get { return new Vector3(q, w, e); }
        set
        {
            q = value.x;
            w = value.y;
            e = value.z;
        }
    }
    public float q;
    public float w;
    public float e;

    /// <summary>
    /// The damage type is stored as a single byte in d and cast back to DPS on read, so DPS values
    /// must fit in a byte.
    /// </summary>
    public DPS DPSType
    {
        get { return (DPS)d; }
        set { d = (byte)value; }
    }
    public byte d; 

    /// <summary>
    /// -1 marks an unknown value; RestoreBlock skips health or max health equal to -1, which is
    /// what SetDefaults assigns.
    /// </summary>
    public int BlockHealth
    {
        get { return h; }
        set { h = value; }
    }
    public int h;
    public int BlockMaxHealth
    {
        get { return hm; }
        set { hm = value; }
    }
    public int hm;
    public int BlockIndex
    {
        get { return i; }
        set { i = value; }
    }
    public int i;

    public uint BlockObjectIndex
    {
        get { return o; }
        set { o = value; }
    }
    public uint o;
    public uint NetworkedObjectIndex
    {
        get { return n; }
        set { n = value; }
    }
    public uint n;
    public uint NetworkedBehaviourIndex
    {
        get { return b; }
        set { b = value; }
    }
    public uint b;

    /// <summary>
    /// Color fields hold unique color indices where 0 stands for no color; the A fields feed paint
    /// slot 1 and the B fields slot 2 in RestoreBlock.
    /// </summary>
    public uint ColorAIndex
    {
        get { return u; }
        set { u = value; }
    }
    public uint u;
    public uint ColorBIndex
    {
        get { return j; }
        set { j = value; }
    }
    public uint j;
    public uint PatternColorAIndex
    {
        get { return k; }
        set { k = value; }
    }
    public uint k;
    public uint PatternColorBIndex
    {
        get { return l; }
        set { l = value; }
    }
    public uint l;
    /// <summary>
    /// Passed straight to SetInstanceColorAndPattern with their slot, PatternIndex1 for slot 1 and
    /// PatternIndex2 for slot 2.
    /// </summary>
    public uint PatternIndex1
    {
        get { return v; }
        set { v = value; }
    }
    public uint v;
    public uint PatternIndex2
    {
        get { return m; }
        set { m = value; }
    }
    public uint m;

    /// <summary>
    /// Constructor for Block RGD. Collects all relevant data from the passed Block
    /// </summary>
    /// <param name="type">The type of this RGD</param>
    /// <param name="block">The Block this RGD is based on</param>
    public RGD_Block(RGDType type, Block block) : base(type, block.rgdSortingOrder)
    {
        // Passing block.rgdSortingOrder to the base already requires a non-null block.
        Constructor(block);
    }

    private void Constructor(Block block)
    {
        LocalBlockPosition = block.transform.localPosition;
        LocalBlockRotation = block.transform.localEulerAngles;

        BlockHealth = block.Health;
        BlockMaxHealth = block.MaxHealth;
        // Without a buildable item BlockIndex is not assigned here and stays 0.
        if (block.buildableItem != null)
        {
            BlockIndex = block.buildableItem.UniqueIndex;
        }
        BlockObjectIndex = block.ObjectIndex;
        DPSType = block.dpsType;

        // When the paint brush preview currently targets this very block, the preview's colors and
        // patterns are saved instead of the block's current ones, so a save taken mid-preview
        // records the previewed paint.
        PaintBrush.PreviewPaintData data = PaintBrush.PreviewData;
        if (block != null && data.block == block)
        {
            // A null color becomes index 0, which RestoreBlock treats as nothing to restore.
            ColorAIndex = data.colorA == null ? 0 : data.colorA.uniqueColorIndex;
            ColorBIndex = data.colorB == null ? 0 : data.colorB.uniqueColorIndex;
            PatternColorAIndex = data.patternColorA == null ? 0 : data.patternColorA.uniqueColorIndex;
            PatternColorBIndex = data.patternColorB == null ? 0 : data.patternColorB.uniqueColorIndex;
            PatternIndex1 = data.patternIndex1;
            PatternIndex2 = data.patternIndex2;
        }
        else
        {
            ColorAIndex = block.currentColorA == null ? 0 : block.currentColorA.uniqueColorIndex;
            ColorBIndex = block.currentColorB == null ? 0 : block.currentColorB.uniqueColorIndex;
            PatternColorAIndex = block.currentPatternColorA == null ? 0 : block.currentPatternColorA.uniqueColorIndex;
            PatternColorBIndex = block.currentPatternColorB == null ? 0 : block.currentPatternColorB.uniqueColorIndex;
            PatternIndex1 = block.currentPatternIndex1;
            PatternIndex2 = block.currentPatternIndex2;
        }

        // Networked indices are set only when the block has a networked behaviour; otherwise they
        // stay 0.
        if (block.networkedBehaviour != null)
        {
            NetworkedObjectIndex = block.networkedBehaviour.ObjectIndex;
            NetworkedBehaviourIndex = block.networkedBehaviour.BehaviourIndex;
        }
    }

    /// <summary>
    /// Restores a block based on the RGD's data
    /// </summary>
    /// <param name="block">The block the data will be restored to</param>
    public virtual void RestoreBlock(Block block)
    {
        if (block == null)
        {
            return;
        }

        //Restore Health values
        if (BlockMaxHealth != -1)
        {
            block.MaxHealth = BlockMaxHealth;
        }
        if (BlockHealth != -1)
        {
            block.SetHealth(BlockHealth);
        }

        //Restore colors
        if (ColorAIndex != 0 || PatternColorAIndex != 0)
        {
            // A slot is attempted when either its color or its pattern index is non-zero, but it
            // is painted only if both lookups return a color; otherwise the block keeps its
            // existing paint there. Example: ColorAIndex 7 with PatternColorAIndex 0 enters this
            // branch, and slot 1 is painted only if index 0 also resolves to a color.
            SO_ColorValue colorA = ColorPicker.GetColorFromUniqueIndex(ColorAIndex);
            SO_ColorValue patternColorA = ColorPicker.GetColorFromUniqueIndex(PatternColorAIndex);
            if (colorA != null && patternColorA != null)
            {
                block.SetInstanceColorAndPattern(colorA, patternColorA, 1, PatternIndex1);
            }
        }
        if (ColorBIndex != 0 || PatternColorBIndex != 0)
        {
            SO_ColorValue colorB = ColorPicker.GetColorFromUniqueIndex(ColorBIndex);
            SO_ColorValue patternColorB = ColorPicker.GetColorFromUniqueIndex(PatternColorBIndex);
            if (colorB != null && patternColorB != null)
            {
                block.SetInstanceColorAndPattern(colorB, patternColorB, 2, PatternIndex2);
            }
        }


        // - Achievement Checks
        if (block.buildableItem != null) AchievementHandler.CheckAchievementForOnRestoreBlockIndex(block.buildableItem.UniqueIndex);
    }

    /// <summary>
    /// Position and rotation are written as six separate floats and the damage type as the raw
    /// byte; the color keys use the short names CAI, CBI, PAI, PBI, PI1 and PI2, which the reader
    /// must match exactly.
    /// </summary>
    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);

        info.AddValue("BlockPositionX", x);
        info.AddValue("BlockPositionY", y);
        info.AddValue("BlockPositionZ", z);

        info.AddValue("BlockRotationX", q);
        info.AddValue("BlockRotationY", w);
        info.AddValue("BlockRotationZ", e);

        info.AddValue("DPSTypeByte", d);

        info.AddValue("BlockHealth", BlockHealth);
        info.AddValue("BlockMaxHealth", BlockMaxHealth);
        info.AddValue("BlockIndex", BlockIndex);
        info.AddValue("BlockObjectIndex", BlockObjectIndex);
        info.AddValue("NetworkedObjectIndex", NetworkedObjectIndex);
        info.AddValue("NetworkedBehaviourIndex", NetworkedBehaviourIndex);

        info.AddValue("CAI", ColorAIndex);
        info.AddValue("CBI", ColorBIndex);
        info.AddValue("PAI", PatternColorAIndex);
        info.AddValue("PBI", PatternColorBIndex);
        info.AddValue("PI1", PatternIndex1);
        info.AddValue("PI2", PatternIndex2);
    }
    /// <summary>
    /// Keys are handled in arrival order, so when two layouts describe the same field the later key
    /// overwrites the earlier one; unknown keys are ignored.
    /// </summary>
    public RGD_Block(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();
        while(sie.MoveNext())
        {
            var current = sie.Current;
            switch (current.Name)
            {
                // Vector form of position and rotation, unpacked through the properties into the
                // same float fields.
                case "BlockPosition":
                    LocalBlockPosition = Helper.ObjToValue<SerializableVector3>(current.Value).Value;
                    break;
                case "BlockRotation":
                    LocalBlockRotation = Helper.ObjToValue<SerializableVector3>(current.Value).Value;
                    break;

                case "BlockPositionX":
                    x = Helper.ObjToValue<float>(current.Value);
                    break;
                case "BlockPositionY":
                    y = Helper.ObjToValue<float>(current.Value);
                    break;
                case "BlockPositionZ":
                    z = Helper.ObjToValue<float>(current.Value);
                    break;
                case "BlockRotationX":
                    q = Helper.ObjToValue<float>(current.Value);
                    break;
                case "BlockRotationY":
                    w = Helper.ObjToValue<float>(current.Value);
                    break;
                case "BlockRotationZ":
                    e = Helper.ObjToValue<float>(current.Value);
                    break;

                // Int forms hold hundredths: a stored 1250 becomes 12.5 and -375 becomes -3.75.
                case "BlockPositionXInt":
                    x = Helper.ObjToValue<int>(current.Value) / 100f;
                    break;
                case "BlockPositionYInt":
                    y = Helper.ObjToValue<int>(current.Value) / 100f;
                    break;
                case "BlockPositionZInt":
                    z = Helper.ObjToValue<int>(current.Value) / 100f;
                    break;
                case "BlockRotationXInt":
                    q = Helper.ObjToValue<int>(current.Value) / 100f;
                    break;
                case "BlockRotationYInt":
                    w = Helper.ObjToValue<int>(current.Value) / 100f;
                    break;
                case "BlockRotationZInt":
                    e = Helper.ObjToValue<int>(current.Value) / 100f;
                    break;

                // DPSType holds the enum itself, while DPSTypeByte below holds the raw byte that
                // GetObjectData writes; both end up in d.
                case "DPSType":
                    DPSType = (DPS)current.Value;
                    break;
                // These values are unboxed with plain casts rather than ObjToValue, so each stored
                // object must already be exactly that type.
                case "BlockHealth":
                    BlockHealth = (int)current.Value;
                    break;
                case "BlockMaxHealth":
                    BlockMaxHealth = (int)current.Value;
                    break;
                case "BlockIndex":
                    BlockIndex = (int)current.Value;
                    break;
                case "BlockObjectIndex":
                    BlockObjectIndex = (uint)current.Value;
                    break;
                case "NetworkedObjectIndex":
                    NetworkedObjectIndex = (uint)current.Value;
                    break;
                case "NetworkedBehaviourIndex":
                    NetworkedBehaviourIndex = (uint)current.Value;
                    break;
                case "DPSTypeByte":
                    d = Helper.ObjToValue<byte>(current.Value);
                    break;
                case "ColorIndex":
                    // A single ColorIndex fills all four color indices, so both slots get the same
                    // color and pattern color; the pattern indices are left as they are.
                    this.PatternColorBIndex = this.PatternColorAIndex = this.ColorBIndex = this.ColorAIndex = (uint)current.Value;
                    break;
                case "CAI":
                    ColorAIndex = (uint)current.Value;
                    break;
                case "CBI":
                    ColorBIndex = (uint)current.Value;
                    break;
                case "PAI":
                    PatternColorAIndex = (uint)current.Value;
                    break;
                case "PBI":
                    PatternColorBIndex = (uint)current.Value;
                    break;
                case "PI1":
                    PatternIndex1 = (uint)current.Value;
                    break;
                case "PI2":
                    PatternIndex2 = (uint)current.Value;
                    break;
            }
        }
    }

    /// <summary>
    /// Defaults give -1 health values so RestoreBlock skips health, and 0 for all colors so it
    /// skips painting; position and rotation start at zero.
    /// </summary>
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        LocalBlockPosition = Vector3.zero;
        LocalBlockRotation = Vector3.zero;
        BlockHealth = -1;
        BlockMaxHealth = -1;
        BlockIndex = 0;
        BlockObjectIndex = 0;
        NetworkedObjectIndex = 0;
        NetworkedBehaviourIndex = 0;
        DPSType = DPS.Default;
        ColorAIndex = 0;
        ColorBIndex = 0;
        PatternColorAIndex = 0;
        PatternColorBIndex = 0;
        PatternIndex1 = 0;
        PatternIndex2 = 0;
    }
}
