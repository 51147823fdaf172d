/*
 * Keeps the general gameplay and interface options in a serializable record and connects them to
 * eight toggles in an options panel. Static fields hold the current value of each option. Load
 * writes both the statics and the toggles from settings.general. Each toggle's change handler
 * updates its static field and, for name tags and the cursor, applies the change at once. Save
 * copies the toggles back into settings.general. The field names, the keys in GetObjectData and
 * the cases in the deserializing constructor must stay in step, since values are matched by those
 * string keys.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Contains values for settings in the General settings tab
/// </summary>
[Serializable]
public class RGD_Settings_General : SerializableBehaviour
{
    public bool quickBuild;
    public bool showNameTag;
    public bool autoSave;

    public bool motionSickness;
    public bool chatVisible;
    public bool helpfulUIVisible;
    public bool cursorInvert;
    public bool autoPlayNotes;

    #region CONSTRUCTORS
    /// <summary>
    /// A new record starts from SetDefaults; the deserializing constructor does not call it itself.
    /// </summary>
    public RGD_Settings_General() : base()
    {
        SetDefaults(default(System.Runtime.Serialization.StreamingContext));
    }
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext sc)
    {
        base.GetObjectData(info, sc);

        info.AddValue("QuickBuild", quickBuild);
        info.AddValue("ShowNameTag", showNameTag);
        info.AddValue("AutoSave", autoSave);
        info.AddValue("MotionSickness", motionSickness);
        info.AddValue("ChatVisible", chatVisible);
        info.AddValue("HelpfulUIVisible", helpfulUIVisible);
        info.AddValue("CursorInvert", cursorInvert);
        info.AddValue("AutoPlayNotes", autoPlayNotes);
    }
    /// <summary>
    /// Each stored entry is matched by key and converted through Helper.ObjToValue. Keys with no
    /// case are ignored, and options with no stored entry are not assigned by this loop.
    /// </summary>
    public RGD_Settings_General(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext sc) : base(info, sc)
    {
        System.Runtime.Serialization.SerializationInfoEnumerator enumerator = info.GetEnumerator();
        while (enumerator.MoveNext())
        {
            System.Runtime.Serialization.SerializationEntry entry = enumerator.Current;

            switch (entry.Name)
            {
                case "QuickBuild":
                    {
                        quickBuild = Helper.ObjToValue<bool>(entry.Value);
                        break;
                    }
                case "ShowNameTag":
                    {
                        showNameTag = Helper.ObjToValue<bool>(entry.Value);
                        break;
                    }
                case "AutoSave":
                    {
                        autoSave = Helper.ObjToValue<bool>(entry.Value);
                        break;
                    }
                case "MotionSickness":
                    {
                        motionSickness = Helper.ObjToValue<bool>(entry.Value);
                        break;
                    }
                case "ChatVisible":
                    {
                        chatVisible = Helper.ObjToValue<bool>(entry.Value);
                        break;
                    }
                case "HelpfulUIVisible":
                    {
                        helpfulUIVisible = Helper.ObjToValue<bool>(entry.Value);
                        break;
                    }
                case "CursorInvert":
                    {
                        cursorInvert = Helper.ObjToValue<bool>(entry.Value);
                        break;
                    }
                case "AutoPlayNotes":
                    {
                        autoPlayNotes = Helper.ObjToValue<bool>(entry.Value);
                        break;
                    }
            }
        }
    }

    protected override void SetDefaults(System.Runtime.Serialization.StreamingContext sc)
    {
        // The base class defaults are applied before this class's own values.
        base.SetDefaults(sc);
        quickBuild = true;
        showNameTag = true;
        autoSave = true;

        motionSickness = false;
        chatVisible = true;
        helpfulUIVisible = true;
        cursorInvert = false;
        autoPlayNotes = true;
    }
    #endregion
}

public class GeneralSettingsBox : OptionsMenuBox
{
    /// <summary>
    /// Static mirrors of the options, written by Load and by the change handlers; until Load runs
    /// they keep their initializers, which is false for the first three.
    /// </summary>
    public static bool AllowQuickBuild;
    public static bool ShowNameTag;
    public static bool AutoSave;

    public static bool MotionSickness = false;
    public static bool ChatVisible = true;
    public static bool HelpfulUIVisible = true;
    public static bool CursorInverted = true;
    public static bool AutoPlayNotes = true;

    /// <summary>
    /// Image used as the cursor while the invert option is on.
    /// </summary>
    [SerializeField] private Texture2D invertedCursorTexture;

    [SerializeField] private Toggle toggle_QuickBuild;
    [SerializeField] private Toggle toggle_ShowNameTag;
    [SerializeField] private Toggle toggle_AutoSave;

    [SerializeField] private Toggle toggle_MotionSickness;
    [SerializeField] private Toggle toggle_ChatVisibility;
    [SerializeField] private Toggle toggle_HelpfulUI;
    [SerializeField] private Toggle toggle_CursorInvert;
    [SerializeField] private Toggle toggle_AutoPlayNotes;

    /// <summary>
    /// Each lambda ignores the bool it receives because the handler re-reads its own toggle's isOn.
    /// </summary>
    private void Awake()
    {
        toggle_QuickBuild.onValueChanged.AddListener((bool a) => { QuickBuildChanged(); });
        toggle_ShowNameTag.onValueChanged.AddListener((bool a) => { ShowNameTagChanged(); });
        toggle_AutoSave.onValueChanged.AddListener((bool a) => { AutoSaveChanged(); });

        toggle_MotionSickness.onValueChanged.AddListener((bool a) => { MotionSicknessChanged(); });
        toggle_ChatVisibility.onValueChanged.AddListener((bool a) => { ChatVisiblityChanged(); });
        toggle_HelpfulUI.onValueChanged.AddListener((bool a) => { HelpfulUIVisiblityChanged(); });
        toggle_CursorInvert.onValueChanged.AddListener((bool a) => { CursorInvertChanged(); });
        toggle_AutoPlayNotes.onValueChanged.AddListener((bool a) => { AutoPlayNotesChanged(); });
    }

    /// <summary>
    /// Reads the toggles, not the static fields; the two agree as long as every toggle change has
    /// gone through its handler.
    /// </summary>
    public override void Save(RGD_Settings settings)
    {
        base.Save(settings);

        RGD_Settings_General general = settings.general;

        general.quickBuild = toggle_QuickBuild.isOn;
        general.showNameTag = toggle_ShowNameTag.isOn;
        general.autoSave = toggle_AutoSave.isOn;
        general.motionSickness = toggle_MotionSickness.isOn;
        general.chatVisible = toggle_ChatVisibility.isOn;
        general.helpfulUIVisible = toggle_HelpfulUI.isOn;
        general.cursorInvert = toggle_CursorInvert.isOn;
        general.autoPlayNotes = toggle_AutoPlayNotes.isOn;
    }
    public override void Load(RGD_Settings settings)
    {
        base.Load(settings);

        RGD_Settings_General general = settings.general;

        // Each chained assignment stores the option in its static field and then sets the toggle.
        // Once Awake has added the listeners, a toggle whose value changes also fires its handler,
        // so a saved showNameTag of false is applied to remote players straight away.
        toggle_QuickBuild.isOn = AllowQuickBuild = general.quickBuild;
        toggle_ShowNameTag.isOn = ShowNameTag = general.showNameTag;
        toggle_AutoSave.isOn = AutoSave = general.autoSave;

        toggle_MotionSickness.isOn = MotionSickness = general.motionSickness;
        toggle_ChatVisibility.isOn = ChatVisible = general.chatVisible;
        toggle_HelpfulUI.isOn = HelpfulUIVisible = general.helpfulUIVisible;
        toggle_CursorInvert.isOn = CursorInverted = general.cursorInvert;
        toggle_AutoPlayNotes.isOn = AutoPlayNotes = general.autoPlayNotes;

        // Called directly because a toggle that already matches the saved value fires no event,
        // which would leave the cursor unapplied.
        RefreshCursorInvert();
    }

    private void QuickBuildChanged()
    {
        AllowQuickBuild = toggle_QuickBuild.isOn;
    }
    /// <summary>
    /// Besides the cursor, this is the only handler that acts on the game as soon as it is toggled.
    /// </summary>
    private void ShowNameTagChanged()
    {
        ShowNameTag = toggle_ShowNameTag.isOn;
        ApplyNameTagSettingToGame();
    }
    private void AutoSaveChanged()
    {
        AutoSave = toggle_AutoSave.isOn;
    }

    private void MotionSicknessChanged()
    {
        MotionSickness = toggle_MotionSickness.isOn;
    }
    private void ChatVisiblityChanged()
    {
        ChatVisible = toggle_ChatVisibility.isOn;
    }
    private void HelpfulUIVisiblityChanged()
    {
        HelpfulUIVisible = toggle_HelpfulUI.isOn;
    }
    private void CursorInvertChanged()
    {
        // The static is updated first because RefreshCursorInvert reads it.
        CursorInverted = toggle_CursorInvert.isOn;
        RefreshCursorInvert();
    }
    private void AutoPlayNotesChanged()
    {
        AutoPlayNotes = toggle_AutoPlayNotes.isOn;
    }

    /// <summary>
    /// Does nothing in the menu scene or when no Raft_Network is registered. Otherwise it sets name
    /// tag visibility on every non-null entry in remoteUsers, using the toggle rather than the
    /// static field.
    /// </summary>
    private void ApplyNameTagSettingToGame()
    {
        if (Raft_Network.InMenuScene)
        {
            return;
        }

        Raft_Network raftNetwork = ComponentManager<Raft_Network>.Value;
        if (raftNetwork != null)
        {
            foreach (Network_Player networkPlayer in raftNetwork.remoteUsers.Values)
            {
                if (networkPlayer == null)
                {
                    continue;
                }

                networkPlayer.SetNameTagVisibility(toggle_ShowNameTag.isOn);
            }
        }
    }

    /// <summary>
    /// Applies the CursorInverted static, using the inverted texture with its hotspot at pixel (44,
    /// 0) of that texture when the option is on.
    /// </summary>
    private void RefreshCursorInvert()
    {
        if (CursorInverted)
        {
            Cursor.SetCursor(invertedCursorTexture, new Vector2(44f, 0f), CursorMode.Auto);
        }
        else
        {
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);    // Sets it back to default cursor
        }
    }
}
