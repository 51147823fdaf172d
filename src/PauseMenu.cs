/*
 * Drives the in-game pause menu: Escape opens or closes it through the CanvasHelper, and it shows
 * the save, difficulty and host labels. It also walks the player through exit confirmation,
 * optional saving, the unstuck prompt and the host-disconnected popup. Panels are switched in
 * pairs, so the main button holder is hidden while a confirmation or disconnect panel is up and is
 * shown again on close. Whether the world was saved is read from the save buttons themselves,
 * which SaveGame disables and opening the menu re-enables. Time is frozen only for a single-player
 * pause and on disconnect, and the closing buttons set it back to 1.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Sirenix.OdinInspector;
using Steamworks;

public class PauseMenu : MonoBehaviour, LocalizeEventInterface
{
    #region General Functions
    public GameObject pausePanel;
    public GameObject yesNoPanel;
    public GameObject yesNoPanelUnstuck;
    public GameObject savePanel;
    public GameObject buttonHolderPanel;
    public GameObject unstuckPanel;
    public GameObject hostDisconnectedPanel;
    [SerializeField] private Button button_save;
    [SerializeField] private Text text_save;
    [SerializeField] private Text text_gamemode;
    [SerializeField] private Text text_host;
    [SerializeField] private Button button_save_diconnected;
    [SerializeField] private Text text_save_diconnected;

    private Raft_Network network;
    private CanvasHelper canvas;
    private Settings settings;
    private SaveAndLoad saveandload;
    private SceneName exitScene;

    /// <summary>
    /// True once either save button has been disabled, which in this class only SaveGame does;
    /// opening the menu or the disconnect popup makes it false again.
    /// </summary>
    public bool HasSaved => !button_save.interactable || !button_save_diconnected.interactable;

    private void Awake()
    {
        // Registered in Awake so other components can reach the menu through ComponentManager.
        ComponentManager<PauseMenu>.Value = this;
    }

    private void Start()
    {
        pausePanel.SetActive(false);
        yesNoPanel.SetActive(false);
        yesNoPanelUnstuck.SetActive(false);
        savePanel.SetActive(false);
        hostDisconnectedPanel.SetActive(false);
        saveandload = ComponentManager<SaveAndLoad>.Value;
        network = ComponentManager<Raft_Network>.Value;
        canvas = ComponentManager<CanvasHelper>.Value;
        settings = ComponentManager<Settings>.Value;

        // Only the host gets visible save buttons. For clients both are hidden, but their
        // interactable state still changes and feeds HasSaved.
        if (!Raft_Network.IsHost)
        {
            button_save.gameObject.SetActive(false);
            button_save_diconnected.gameObject.SetActive(false);
        }
    }
    #endregion

    #region Tick Functions

    private void Update()
    {
        if (PlayerItemManager.IsBusy)
            return;
        // The canvas helper may not be available when Start runs, so this frame is spent fetching
        // it and input is ignored.
        if (canvas == null)
        { // get canvashelper reference
            canvas = ComponentManager<CanvasHelper>.Value;
            return;
        }
        // Escape does nothing while the host-disconnected flag is set, so the disconnect popup
        // cannot be dismissed with the key.
        if (Input.GetKeyDown(KeyCode.Escape) && !canvas.hostDisconnected)
        { // clicked the pause button with host online
            if (CanvasHelper.ActiveMenu == MenuType.None)
            {
                // The result of OpenMenuCloseOther gates the setup, so labels are refreshed and
                // time paused only when the menu actually opened.
                if (canvas.OpenMenuCloseOther(MenuType.PauseMenu))
                {
                    button_save.interactable = true;
                    button_save_diconnected.interactable = true;
                    text_save.text = Helper.GetTerm("Menu/SaveWorld");
                    text_gamemode.text = Helper.GetTerm("Difficulty") + ": " + Helper.GetTerm("Difficulty/" + GameManager.GameMode);
                    text_host.text = Helper.GetTerm("Menu/Host") + ": " + SteamFriends.GetFriendPersonaName(network.HostID);
                    HandleToggleUnstuckPanel();
                    // Only single-player freezes time; in multiplayer the world keeps running
                    // behind the menu.
                    if (Raft_Network.InSinglePlayerMode)
                        Time.timeScale = 0;
                }
            }
            else if (CanvasHelper.ActiveMenu == MenuType.PauseMenu && !yesNoPanel.activeInHierarchy && !yesNoPanelUnstuck.activeInHierarchy && !savePanel.activeInHierarchy && !settings.IsOpen)
            {
                // Reached only when no exit, unstuck, save or settings panel is open on top of the
                // pause menu.
                Time.timeScale = 1;
                canvas.CloseMenu(MenuType.PauseMenu);
            }
        }

    }

    #endregion

    #region Localize Event Interface

    public void OnLocalizeEvent()
    {
        text_save.text = Helper.GetTerm("Menu/SaveWorld");
        text_gamemode.text = Helper.GetTerm("Difficulty") + ": " + Helper.GetTerm("Difficulty/" + GameManager.GameMode);
        // network is assigned in Start, so a localize event that arrives earlier skips the host
        // label.
        if (network != null)
        {
            text_host.text = Helper.GetTerm("Menu/Host") + ": " + SteamFriends.GetFriendPersonaName(network.HostID);
        }
        text_save_diconnected.text = Helper.GetTerm("Menu/SaveWorld");
    }

    #endregion

    #region Button gameObject functions

    public void ContinuePlaying()
    {
        canvas.CloseMenu(MenuType.PauseMenu);
        Time.timeScale = 1;
    }

    /// <summary>
    /// Disables both save buttons first, which is what HasSaved reads, then relabels them and asks
    /// SaveAndLoad to save with sendRemoteMessage passed through.
    /// </summary>
    public void SaveGame(bool sendRemoteMessage)
    {
        button_save.interactable = false;
        button_save_diconnected.interactable = false;
        text_save.text = Helper.GetTerm("Menu/WorldSaved");
        text_save_diconnected.text = Helper.GetTerm("Menu/WorldSaved");
        saveandload.SaveGame(sendRemoteMessage);
    }

    public void Button_SaveGame()
    {
        SaveGame(true);
    }

    public void OpenOptionMenu()
    {
        settings.Toggle();
    }

    public void ExitToMainMenuButton()
    {
        // Stored here and later passed to LeaveGame as the destination by the exit buttons.
        exitScene = SceneName.Lobby;
        yesNoPanel.gameObject.SetActive(true);
        buttonHolderPanel.gameObject.SetActive(false);
        hostDisconnectedPanel.SetActive(false);
    }

    public void ExitApplicationButton()
    {
        exitScene = SceneName.Exit;
        yesNoPanel.gameObject.SetActive(true);
        buttonHolderPanel.gameObject.SetActive(false);
        hostDisconnectedPanel.SetActive(false);
    }

    public void HandleToggleUnstuckPanel()
    {
        Network_Player player = ComponentManager<Network_Player>.Value;
        if (player != null)
        {
            Unstuck_Tracker tracker = player.UnstuckTracker;
            if (tracker != null)
            {
                // The unstuck option is shown only while the tracker considers the player stuck; a
                // missing player or tracker leaves the panel unchanged.
                unstuckPanel.SetActive(tracker.IsConsideredStuck);
            }
        }
    }

    public void UnstuckLocalPlayer()
    {
        Network_Player player = ComponentManager<Network_Player>.Value;
        // Failure is only logged; Button_YesUnstuck still closes the prompt afterwards.
        bool success = true;
        if (player != null)
        {
            Unstuck_Tracker tracker = player.UnstuckTracker;
            if (tracker != null)
            {
                tracker.Unstuck();
                HandleToggleUnstuckPanel();
            }
            else
            {
                success = false;
            }
        }
        else
        {
            success = false;
        }

        if (!success)
        {
            Debug.LogError("failed in unstucking player... major error in unstuck ");
        }
    }

    public void ShowDisconnectPopup()
    {
        // This flag blocks Escape and makes CloseExitBox return to this popup instead of the
        // normal buttons.
        canvas.hostDisconnected = true;
        hostDisconnectedPanel.SetActive(true);
        canvas.OpenMenuCloseOther(MenuType.PauseMenu);
        buttonHolderPanel.SetActiveSafe(false);
        // Re-enabled so the player can still save before leaving, and HasSaved starts out false.
        button_save.interactable = true;
        button_save_diconnected.interactable = true;
        Time.timeScale = 0f;
    }
    public void Button_Exit_WithSave()
    {
        Time.timeScale = 1;
        canvas.hostDisconnected = false;
        hostDisconnectedPanel.SetActive(false);
        Helper.LogBuild("Button_Exit_WithSave: " + exitScene);
        network.LeaveGame(DisconnectReason.SelfDisconnected, exitScene, true);
    }
    public void Button_Exit_WithoutSave()
    {
        Time.timeScale = 1;
        canvas.hostDisconnected = false;
        hostDisconnectedPanel.SetActive(false);
        Helper.LogBuild("Button_Exit_WithOutSave: " + exitScene);
        network.LeaveGame(DisconnectReason.SelfDisconnected, exitScene, false);
    }

    public void Button_YesExit()
    {
        // For a non-host, SaveGame(false) disables the buttons, so HasSaved is then true and the
        // client leaves at once. A host that has not saved gets the save prompt instead.
        if (!Raft_Network.IsHost)
            SaveGame(false);
        if (HasSaved)
        {
            Button_Exit_WithoutSave();
            return;
        }
        savePanel.SetActive(true);
        yesNoPanel.SetActive(false);
    }
    public void Button_NoExit()
    {
        CloseExitBox();
    }

    public void CloseExitBox()
    {
        yesNoPanel.SetActive(false);
        savePanel.SetActive(false);
        // Returns to whichever panel the exit confirmation was opened from, chosen by the
        // disconnect flag.
        if (canvas.hostDisconnected)
        {
            hostDisconnectedPanel.SetActive(true);
            buttonHolderPanel.SetActive(false);
        }
        else
        {
            buttonHolderPanel.SetActive(true);
            hostDisconnectedPanel.SetActive(false);
        }

    }

    public void Button_Unstuck()
    {
        yesNoPanelUnstuck.SetActive(true);
        buttonHolderPanel.SetActiveSafe(false);
    }

    public void Button_YesUnstuck()
    {
        UnstuckLocalPlayer();
        Button_CloseUnstuck();
    }

    public void Button_NoUnstuck()
    {
        Button_CloseUnstuck();
    }

    public void Button_CloseUnstuck()
    {
        yesNoPanelUnstuck.SetActive(false);
        buttonHolderPanel.SetActiveSafe(true);
    }

    #endregion

    /// <summary>
    /// Hides the pause panel and every sub-panel and clears the disconnect flag, so Escape handling
    /// resumes.
    /// </summary>
    public void MenuClose()
    {
        pausePanel.SetActive(false);
        yesNoPanel.SetActive(false);
        yesNoPanelUnstuck.SetActive(false);
        savePanel.SetActive(false);
        canvas.hostDisconnected = false;
        hostDisconnectedPanel.SetActive(false);
    }

    public void IgnoreDisconnect()
    {
        // Lets the player stay in the world after the host left, undoing the time freeze from
        // ShowDisconnectPopup.
        hostDisconnectedPanel.SetActive(false);
        canvas.CloseMenu(MenuType.PauseMenu);
        Time.timeScale = 1;
    }
}
