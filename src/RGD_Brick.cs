/*
 * Saves a wet brick's object index and drying timer. RestoreBrick brings the drying progress back
 * onto a Brick_Wet; it is not an override of the block restore, so it has to be called with the
 * brick explicitly.
 */
using UnityEngine;
using System.Runtime.Serialization;

/// <summary>
/// Remember Get Data for bricks
/// </summary>
[System.Serializable]
public class RGD_Brick : RGD_Block
{
    public uint brickObjectIndex;
    public float dryTimer;

    public RGD_Brick(RGDType type, Brick_Wet brick) : base(type, brick)
    {
        this.brickObjectIndex = brick.ObjectIndex;
        this.dryTimer = brick.Timer;
    }

    public void RestoreBrick(Brick_Wet brick)
    {
        // A timer of -1 is the default and means nothing to restore. Otherwise, a timer at or past
        // dryTimeSeconds finishes drying at once: with dryTimeSeconds 20, a timer of 30 calls
        // OnFinishedDrying, while 12 is written back to Timer.
        if (dryTimer != -1)
        {
            if(dryTimer >= brick.dryTimeSeconds)
            {
                brick.OnFinishedDrying();
            }
            else
            {
                brick.Timer = dryTimer;
            }
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
        // Serialize base class
        base.GetObjectData(info, sc);
		// Serialize thing.
		info.AddValue("BrickObjectIndex", brickObjectIndex);
		info.AddValue("DryTimer", dryTimer);
	}


	public RGD_Brick(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		// Deserialize our object here.
		SerializationInfoEnumerator sie = info.GetEnumerator();

		while (sie.MoveNext())
		{
			SerializationEntry v = sie.Current;

			switch (v.Name)
			{
				case "BrickObjectIndex":
					brickObjectIndex = (uint)v.Value;
					break;
				case "DryTimer":
					dryTimer = (float)v.Value;
					break;
			}
		}
	}
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);

		brickObjectIndex = 0;
		dryTimer = -1;
	}
}
