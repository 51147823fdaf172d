/*
 * Checks the Steam login on start. When the user is not logged on, the listed buttons are made
 * non-interactable and the warning popup is shown. RetryOfflineMode checks again, and Ignore hides
 * the popup and re-enables the buttons whatever the login state.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Steamworks;
using UnityEngine.UI;

public class OfflineModePopup : MonoBehaviour
{
    public Button[] ButtonsToDisable;
    public GameObject WarningPopup;

    void Start()
    {
        RetryOfflineMode();
    }

    public void RetryOfflineMode()
    {
        bool isLoggedIn = SteamUser.BLoggedOn();
        for (int i = 0; i < ButtonsToDisable.Length; i++)
        {
            ButtonsToDisable[i].interactable = isLoggedIn;
        }
        WarningPopup.SetActive(!isLoggedIn);
    }

    public void Ignore()
    {
        WarningPopup.SetActive(false);

        for (int i = 0; i < ButtonsToDisable.Length; i++)
        {
            ButtonsToDisable[i].interactable = true;
        }
    }
}
