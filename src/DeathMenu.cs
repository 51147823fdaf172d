/*
 * Runs the death screen. MenuOpen fades the panel in and shows the respawn button and the
 * lose-items text according to the current game mode's player settings. While the panel's canvas
 * group is active, Update keeps the cursor free and shows the unstuck panel whenever the local
 * player is stuck while dead. The button handlers open and close yes/no confirmation panels.
 * Confirming exit leaves the game for the lobby, and confirming unstuck hands off to PauseMenu.
 */
using UnityEngine;
using TMPro;

public class DeathMenu : SingletonGeneric<DeathMenu>
{
    [SerializeField]
    FadePanel fadePanel;
    [SerializeField]
    GameObject respawnButton;
    [SerializeField]
    GameObject yesnopanel;
    [SerializeField]
    GameObject yesnopanelUnstuck;
    [SerializeField]
    GameObject unstuckPanel;
    [SerializeField]
    GameObject loseItemsText;

    Raft_Network network;
    private Network_Player localPlayer;

    private void Start()
    {
        network = ComponentManager<Raft_Network>.Value;
    }

    public void MenuOpen()
    {
        // Alpha is reset first so the half-second fade always starts from fully transparent.
        fadePanel.SetAlpha(0);
        StartCoroutine(fadePanel.FadeToAlpha(1, 0.5f));
        if (GameModeValueManager.GetCurrentGameModeValue().playerSpecificVariables.canSurrender)
        {
            respawnButton.gameObject.SetActive(true);
        }
        else
        {
            respawnButton.gameObject.SetActive(false);
        }
        loseItemsText.SetActiveSafe(GameModeValueManager.GetCurrentGameModeValue().playerSpecificVariables.leaveSomeItems);
    }

    private void Update()
    {
        if (fadePanel.canvasGroup.gameObject.activeInHierarchy)
        {
            // Runs every frame, so anything else that hides or locks the cursor is overridden
            // while the menu is showing.
            Helper.SetCursorVisibleAndLockState(true, CursorLockMode.None);

            if (localPlayer == null)
            {
                // Fetched lazily because the local player may not exist when Start runs. The
                // lookup repeats each frame until it succeeds.
                localPlayer = ComponentManager<Network_Player>.Value;
            }
            unstuckPanel.SetActiveSafe(localPlayer != null && localPlayer.UnstuckTracker.IsConsideredStuckWhileDead);
        }
    }

    public void Button_YesExit()
    {
        yesnopanel.SetActive(false);
        network.LeaveGame(DisconnectReason.SelfDisconnected, SceneName.Lobby, true, false);
    }
    public void Button_NoExit()
    {
        yesnopanel.SetActive(false);
    }
    public void Button_ExitMainMenu()
    {
        yesnopanel.SetActive(true);
    }


    public void Button_Unstuck()
    {
        yesnopanelUnstuck.SetActive(true);
    }
    public void Button_YesUnstuck()
    {
        var menu = ComponentManager<PauseMenu>.Value;
        if (menu != null)
        {
            // If no PauseMenu is registered, nothing happens beyond closing the confirmation
            // panel.
            menu.UnstuckLocalPlayer();
        }
        Button_CloseUnstuck();
    }
    public void Button_NoUnstuck()
    {
        Button_CloseUnstuck();
    }
    public void Button_CloseUnstuck()
    {
        yesnopanelUnstuck.SetActiveSafe(false);
    }
}
