/*
 * Saves a fight challenge's completion, whether its first interaction is done, and its hold
 * progress, each under its own key. Restoring applies the base landmark state and then casts the
 * item to LandmarkItem_FightChallenge to reach its Fight_Challenge_Selene. It passes this record
 * to that component's RestoreRGDSave.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class RGD_LandmarkItem_SeleneFightChallenge : RGD_LandmarkItem
{
    public bool complete;
    public bool firstInteractionCompleted;
    public float holdProgress;
	
    #region Constructor & serialization
    public RGD_LandmarkItem_SeleneFightChallenge(LandmarkItem landmarkItem, Fight_Challenge_Selene fightChallenge) : base(landmarkItem)
    {
        complete = fightChallenge.isCompleted;
        // Stored inverted: an isFirstInteraction of true saves false here. The false default from
        // SetDefaults therefore matches a challenge whose first interaction has not happened.
        firstInteractionCompleted = !fightChallenge.isFirstInteraction;
        holdProgress = fightChallenge.HoldProgress;
    }

    public override void RestoreLandmarkItem(LandmarkItem landmarkItem)
    {
        base.RestoreLandmarkItem(landmarkItem);
        LandmarkItem_FightChallenge lmFightChallenge = landmarkItem as LandmarkItem_FightChallenge;
        Fight_Challenge_Selene fightChallengeComponent = null;
        if (lmFightChallenge != null)
        {
            fightChallengeComponent = lmFightChallenge.fightChallenge;
        }
        else
        {
            // After a failed cast the component stays null, so the second error below is logged as
            // well and nothing is applied.
            Debug.LogError("unable to cast landmark item to landmarkitem_fightchallenge");
        }
        
        if (fightChallengeComponent != null)
        {
            fightChallengeComponent.RestoreRGDSave(this);
        }
        else
        {
            Debug.LogError("Can't restore RGD_LandmarkItem_FightChallenge, could not find script next to landmarkitem");
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("Complete", complete);
        info.AddValue("FirstInteractionComplete", firstInteractionCompleted);
        info.AddValue("HoldProgress", holdProgress);
    }

    public RGD_LandmarkItem_SeleneFightChallenge(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator enu = info.GetEnumerator();
        while (enu.MoveNext())
        {
            SerializationEntry entry = enu.Current;
            switch (entry.Name)
            {
                case "Complete":
                    complete = Helper.ObjToValue<bool>(entry.Value);
                    break;

                case "FirstInteractionComplete":
                    firstInteractionCompleted = Helper.ObjToValue<bool>(entry.Value);
                    break;

                case "HoldProgress":
                    // Read as a float with no range check; whatever was saved is passed on as it
                    // is.
                    holdProgress = Helper.ObjToValue<float>(entry.Value);
                    break;
            }
        }
    }
    #endregion
	
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        complete = false;
        firstInteractionCompleted = false;
        // Together these describe a challenge that is not complete, has not had its first
        // interaction, and has a hold progress of zero.
        holdProgress = 0;
    }
}
