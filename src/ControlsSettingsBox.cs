/*
 * Holds the control settings as a serializable record and binds them to an options panel with a
 * sensitivity slider, two toggles and the keybind widgets found among its children. Save copies
 * the panel state into settings.controls. Load does the reverse and also rebuilds MyInput.Keybinds
 * from the widgets, so the live input table matches what is shown. The widget array is filled by
 * Start or by Load, whichever runs first, and Save and SetKeybindsToDefaultValue need it filled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class RGD_Settings_Controls : SerializableBehaviour
{
    public float mouseSensitivity;
    public bool invertMouseY;
    public bool toggleRun;

    /// <summary>
    /// Saved keybinds, null by default; Load treats null like an empty array and gives every widget
    /// its default keys.
    /// </summary>
    public Keybind[] keybinds;

    #region CONSTRUCTORS
    /// <summary>
    /// A new record starts from SetDefaults; the deserializing constructor below does not call it
    /// itself.
    /// </summary>
    public RGD_Settings_Controls() : base()
    {
        SetDefaults(default(System.Runtime.Serialization.StreamingContext));
    }
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext sc)
    {
        base.GetObjectData(info, sc);

        info.AddValue("MouseSensitivity", mouseSensitivity);
        info.AddValue("InvertMouseY", invertMouseY);
        info.AddValue("Keybinds", keybinds);
        info.AddValue("ToggleRun", toggleRun);
    }
    /// <summary>
    /// Entries are matched by name rather than position, so the stored order does not matter and
    /// unrecognized names are skipped.
    /// </summary>
    public RGD_Settings_Controls(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext sc) : base(info, sc)
    {
        System.Runtime.Serialization.SerializationInfoEnumerator enumerator = info.GetEnumerator();
        while (enumerator.MoveNext())
        {
            System.Runtime.Serialization.SerializationEntry entry = enumerator.Current;

            switch (entry.Name)
            {
                case "MouseSensitivity":
                    {
                        mouseSensitivity = (float)entry.Value;
                        break;
                    }
                case "InvertMouseY":
                    {
                        invertMouseY = (bool)entry.Value;
                        break;
                    }
                case "Keybinds":
                    {
                        keybinds = (Keybind[])entry.Value;
                        break;
                    }
                case "ToggleRun":
                    {
                        toggleRun = (bool)entry.Value;
                        break;
                    }
            }
        }
    }

    protected override void SetDefaults(System.Runtime.Serialization.StreamingContext sc)
    {
        mouseSensitivity = 1;
        invertMouseY = false;
        keybinds = null;
        toggleRun = false;
    }
    #endregion
}

public class ControlsSettingsBox : OptionsMenuBox
{
    [Header("Components")]
    [SerializeField] private Slider sensitivitySlider;
    [SerializeField] private Text sensitivityText;
    [SerializeField] private Toggle mouseInvertYToggle;
    [SerializeField] private Toggle toggleRunToggle;

    [SerializeField] private ColorBlock colorblock;

    /// <summary>
    /// Filled by InitializeKeybindInterfaces; the order GetComponentsInChildren returns sets the
    /// order of the saved keybind array.
    /// </summary>
    private KeybindInterface[] keybindInterfaces;

    /// <summary>
    /// Setting this moves the slider, which Unity clamps to the slider's range. When the value
    /// changes it fires onValueChanged, which refreshes the label once Start has added the
    /// listener.
    /// </summary>
    public float MouseSensitivity
    {
        get
        {
            return sensitivitySlider.value;
        }
        set
        {
            sensitivitySlider.value = value;
        }
    }
    public bool InvertMouseY
    {
        get
        {
            return mouseInvertYToggle.isOn;
        }
    }
    public bool RunToggle
    {
        get
        {
            return toggleRunToggle.isOn;
        }
    }

    private void Start()
    {
        // The lambda drops the new value because OnSensitivitySliderChange reads the slider
        // directly.
        sensitivitySlider.onValueChanged.AddListener((float a) => { OnSensitivitySliderChange(); });

        InitializeKeybindInterfaces();
    }

    public override void Save(RGD_Settings settings)
    {
        base.Save(settings);

        RGD_Settings_Controls controls = settings.controls;
        controls.mouseSensitivity = MouseSensitivity;
        controls.invertMouseY = InvertMouseY;
        controls.toggleRun = RunToggle;

        // A fresh array sized to the widget count replaces the previous one, giving one entry per
        // widget in widget order.
        controls.keybinds = new Keybind[keybindInterfaces.Length];
        for (int i = 0; i < controls.keybinds.Length; i++)
        {
            KeybindInterface keybindInterface = keybindInterfaces[i];
            controls.keybinds[i] = keybindInterface.Keybind;
        }
    }
    public override void Load(RGD_Settings settings)
    {
        base.Load(settings);

        RGD_Settings_Controls controls = settings.controls;

        mouseInvertYToggle.isOn = controls.invertMouseY;
        sensitivitySlider.value = controls.mouseSensitivity;
        // Called directly because assigning an unchanged value fires no event, and the listener
        // may not exist yet if Load runs before Start.
        OnSensitivitySliderChange();
        toggleRunToggle.isOn = controls.toggleRun;

        // Load can arrive before Start, so the widgets are collected here if needed.
        if (keybindInterfaces == null)
        {
            InitializeKeybindInterfaces();
        }

        // The live table is cleared and refilled from the widgets, so after the loop it holds one
        // entry per widget.
        MyInput.Keybinds.Clear();
        for (int i = 0; i < keybindInterfaces.Length; i++)
        {
            KeybindInterface keybindInterface = keybindInterfaces[i];

            bool foundKeybind = false;
            // Each widget looks up its saved keybind by Identifier. For example, with three saved
            // keybinds and five widgets, the three matching widgets take the saved keys and the
            // other two fall back to defaults.
            if (controls.keybinds != null)
            {
                for (int j = 0; j < controls.keybinds.Length; j++)
                {
                    Keybind keybind = controls.keybinds[j];

                    if (keybindInterface.Identifier == keybind.Identifier)
                    {
                        foundKeybind = true;
                        keybindInterface.Set(keybind);
                        break;
                    }
                }
            }

            if (!foundKeybind)
            {
                keybindInterface.SetDefaultKeys();
            }

            // Added after Set or SetDefaultKeys, so the table receives the widget's resulting
            // keybind.
            MyInput.Keybinds.Add(keybindInterface.Identifier, keybindInterface.Keybind);
        }
    }

    /// <summary>
    /// Resets every widget to its default keys and rebuilds the live table the same way Load does;
    /// it needs the widget array to be filled already.
    /// </summary>
    public void SetKeybindsToDefaultValue()
    {
        MyInput.Keybinds.Clear();
        for (int i = 0; i < keybindInterfaces.Length; i++)
        {
            KeybindInterface keybindInterface = keybindInterfaces[i];
            keybindInterface.SetDefaultKeys();
            MyInput.Keybinds.Add(keybindInterface.Identifier, keybindInterface.Keybind);
        }
    }

    public override void Update()
    {
        base.Update();
    }

    private void InitializeKeybindInterfaces()
    {
        // Collects every KeybindInterface under this object and hands each one the shared
        // ColorBlock.
        keybindInterfaces = GetComponentsInChildren<KeybindInterface>();
        for (int i = 0; i < keybindInterfaces.Length; i++)
        {
            keybindInterfaces[i].Initialize(colorblock);
        }
    }

    /// <summary>
    /// Formats with one decimal place in the current culture, so a value of 2.34 shows as 2.3.
    /// </summary>
    public void OnSensitivitySliderChange()
    {
        sensitivityText.text = sensitivitySlider.value.ToString("F1");
    }
}
