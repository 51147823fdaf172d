/*
 * Extends the landmark save record for a raft landmark with whether it was sinking and its world Y
 * position. On restore, after the base landmark restore, a sinking raft starts sinking again and
 * is placed back at the saved height. A raft that was not sinking is left as the base restore
 * placed it.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class RGD_Landmark_Raft : RGD_Landmark
{
    public bool sinking;
    public float yPosition;

    public RGD_Landmark_Raft(RaftLandmark raftLandmark, Landmark landmark) : base(landmark)
    {
        // raftLandmark supplies the sinking state, while the height is read from the landmark's
        // own transform.
        sinking = raftLandmark.sinkScript.Sinking;
        yPosition = landmark.transform.position.y;
    }

    public override void RestoreLandmark(Landmark landmark, bool isHost)
    {
        base.RestoreLandmark(landmark, isHost);

        // yPosition is only applied to a sinking raft.
        if (sinking)
        {
            RaftLandmark raftLandmark = landmark.GetComponent<RaftLandmark>();
            // StartSinking runs before the height is set, so the saved Y is the value left on the
            // transform; X and Z are kept.
            raftLandmark.StartSinking(false);

            Vector3 pos = raftLandmark.transform.position;
            pos.y = yPosition;
            raftLandmark.transform.position = pos;
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);

        // Both values are written even when the raft is not sinking.
        info.AddValue("Sinking", sinking);
        info.AddValue("YPosition", yPosition);
    }

    public RGD_Landmark_Raft(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator sie = info.GetEnumerator();
        while (sie.MoveNext())
        {
            SerializationEntry entry = sie.Current;
            switch (entry.Name)
            {
                case "Sinking":
                    sinking = (bool)entry.Value;
                    break;
                case "YPosition":
                    yPosition = (float)entry.Value;
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);

        sinking = false;
        yPosition = 0f;
    }
}
