/*
 * Shows one action's main and alternate key in the options UI and captures a new key when the
 * player clicks either slot. Initialize stores the UI color block and registers hover handlers on
 * each slot's EventTrigger. Set or SetDefaultKeys must supply a Keybind before the labels refresh
 * or a capture starts. A capture runs as a coroutine that polls input each frame, writes the first
 * accepted key into the Keybind and refreshes both labels. The static AssigningKey flag is shared
 * by all instances, so hover coloring stops everywhere while any capture runs.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pairs a slot's button with the text label that shows its key.
/// </summary>
[System.Serializable]
public class KeyConnection
{
    public Button button;
    public Text text;
}

public class KeybindInterface : MonoBehaviour
{
    [Tooltip("Used when saving and loading keybinds")]
    [SerializeField]
    private string identifier = string.Empty;
    [SerializeField]
    private bool allowMouseKeybinds = true;

    [SerializeField]
    private KeyCode mainKeyDefault = KeyCode.None;
    [SerializeField]
    private KeyCode altKeyDefault = KeyCode.None;

    [Space(20)]
    [SerializeField]
    private KeyConnection mainKey;
    [SerializeField]
    private KeyConnection altKey;

    public static bool AssigningKey;
    private Keybind keybind;
    private ColorBlock colorblock;

    public Keybind Keybind
    {
        get { return keybind; }
    }

    public string Identifier
    {
        get { return identifier; }
    }

    /// <summary>
    /// Each button must already carry an EventTrigger, because new PointerEnter and PointerExit
    /// entries are appended to it on every call.
    /// </summary>
    public void Initialize(ColorBlock colorblock)
    {
        this.colorblock = colorblock;
        if (mainKey.text != null)
        {
            mainKey.text.color = colorblock.normalColor;
        }
        if (altKey.text != null)
        {
            altKey.text.color = colorblock.normalColor;
        }

        if (mainKey.button != null)
        {
            UnityEngine.EventSystems.EventTrigger trigger = mainKey.button.GetComponent<UnityEngine.EventSystems.EventTrigger>();

            UnityEngine.EventSystems.EventTrigger.Entry entryPointerEnter = new UnityEngine.EventSystems.EventTrigger.Entry();
            entryPointerEnter.eventID = UnityEngine.EventSystems.EventTriggerType.PointerEnter;
            entryPointerEnter.callback.AddListener((eventData) => { PointerEnter(mainKey); });
            trigger.triggers.Add(entryPointerEnter);

            UnityEngine.EventSystems.EventTrigger.Entry entryPointerExit = new UnityEngine.EventSystems.EventTrigger.Entry();
            entryPointerExit.eventID = UnityEngine.EventSystems.EventTriggerType.PointerExit;
            entryPointerExit.callback.AddListener((eventData) => { PointerExit(mainKey); });
            trigger.triggers.Add(entryPointerExit);
        }
        if (altKey.button != null)
        {
            UnityEngine.EventSystems.EventTrigger trigger = altKey.button.GetComponent<UnityEngine.EventSystems.EventTrigger>();

            UnityEngine.EventSystems.EventTrigger.Entry entryPointerEnter = new UnityEngine.EventSystems.EventTrigger.Entry();
            entryPointerEnter.eventID = UnityEngine.EventSystems.EventTriggerType.PointerEnter;
            entryPointerEnter.callback.AddListener((eventData) => { PointerEnter(altKey); });
            trigger.triggers.Add(entryPointerEnter);

            UnityEngine.EventSystems.EventTrigger.Entry entryPointerExit = new UnityEngine.EventSystems.EventTrigger.Entry();
            entryPointerExit.eventID = UnityEngine.EventSystems.EventTriggerType.PointerExit;
            entryPointerExit.callback.AddListener((eventData) => { PointerExit(altKey); });
            trigger.triggers.Add(entryPointerExit);
        }
    }

    public void Set(Keybind keybind)
    {
        this.keybind = keybind;
        Refresh();
    }

    public void SetDefaultKeys()
    {
        // Builds a fresh Keybind from the Inspector defaults, named by identifier, replacing any
        // Keybind set earlier.
        this.keybind = new Keybind(Identifier, mainKeyDefault, altKeyDefault);
        Refresh();
    }

    public void StartAssignMainKey()
    {
        StartCoroutine(AssignKey(KeybindKey.MainKey));
    }

    public void StartAssignAltKey()
    {
        StartCoroutine(AssignKey(KeybindKey.AltKey));
    }

    public void PointerEnter(KeyConnection key)
    {
        if (!AssigningKey)
        {
            key.text.color = colorblock.highlightedColor;
        }
    }

    public void PointerExit(KeyConnection key)
    {
        if (!AssigningKey)
        {
            key.text.color = colorblock.normalColor;
        }
    }

    /// <summary>
    /// Shows "-" in the clicked slot while it waits. On a key press it walks every KeyCode value
    /// and takes the first one that is down and allowed. If only disallowed mouse buttons were
    /// pressed, it keeps waiting on the next frame. There is no timeout, so AssigningKey stays true
    /// until a key is accepted.
    /// </summary>
    private System.Collections.IEnumerator AssignKey(KeybindKey key)
    {
        AssigningKey = true;
        Text clickedKey = (key == KeybindKey.AltKey) ? altKey.text : mainKey.text;
        clickedKey.text = "-";
        clickedKey.color = colorblock.highlightedColor;

        while (true)
        {
            if (Input.anyKeyDown)
            {
                bool fired = false;
                foreach (KeyCode k in System.Enum.GetValues(typeof(KeyCode)))
                {
                    if (Input.GetKeyDown(k))
                    {
                        if (!allowMouseKeybinds && k.ToString().Contains("Mouse", System.StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        else
                        {
                            fired = true;
                            if (key == KeybindKey.MainKey)
                            {
                                keybind.MainKey = k;
                            }
                            else
                            {
                                keybind.AltKey = k;
                            }
                            // Stops at the first accepted key, so if several keys go down in the
                            // same frame, the one earliest in KeyCode order wins.
                            break;
                        }
                    }
                }

                if (fired)
                {
                    Refresh();
                    break;
                }
            }

            // Yielding null resumes on the next frame, after Input has been updated.
            yield return null;
        }

        clickedKey.color = colorblock.normalColor;
        AssigningKey = false;
    }

    /// <summary>
    /// Each label is rewritten only if it is assigned, so a slot without a Text component is left
    /// out.
    /// </summary>
    private void Refresh()
    {
        if (mainKey.text != null)
        {
            mainKey.text.text = keybind.MainKey.ToShortString();
        }
        if (altKey.text != null)
        {
            altKey.text.text = keybind.AltKey.ToShortString();
        }
    }
}
