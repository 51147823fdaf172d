/*
 * Checks the world name in the new-game form every frame. The create button is enabled only when
 * the name is non-empty, is not made only of dots, has no characters Windows rejects, and is not
 * already used by a world file or folder. When create is pressed, the friendly-fire choice and the
 * trimmed name go onto shared game state. The network component, fetched once in Start, is then
 * asked to host with the join setting from the dropdown and the typed password.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class NewGameBox : MenuBox
{
    [Header("Components")]
    [SerializeField] InputField inputfield_GameName;
    [SerializeField] Dropdown authSettingDropdown;
    [SerializeField] Toggle toggle_FriendlyFire;
    [SerializeField] Button createGameButton;
    [SerializeField] Text text_nameFeedback;
    [SerializeField] InputField inputfield_Password;
    [SerializeField] TabGroup tabGroup;
    Raft_Network network;

    void Start()
    {
        network = ComponentManager<Raft_Network>.Value;
    }

    public override void Update()
    {
        base.Update();

        var textName = inputfield_GameName.text;

        if (string.IsNullOrEmpty(textName))
        {
            text_nameFeedback.text = I2.Loc.LocalizationManager.GetTranslation("Menu/EmptyName", true, 0, true, false, null, null);
            createGameButton.interactable = false;
            return;
        }

        // A name counts as taken if either the save file or a folder of that name exists under the
        // world path; for example "Home" checks both "Home.rgd" and "Home".
        string filePath = SaveAndLoad.WorldPath + textName + ".rgd";
        string directoryPath = SaveAndLoad.WorldPath + textName;

        bool doesPathExist = File.Exists(filePath) || Directory.Exists(directoryPath);

        bool hasOnlyDots = true;
        for (int i = 0; i < textName.Length; i++)
        {
            if (textName[i] != '.')
            {
                hasOnlyDots = false;
                break;
            }
        }

        // Invalid names are reported before taken ones, so ".." shows the invalid message even if
        // such a path exists.
        if (hasOnlyDots || textName.ContainsInvalidWindowsCharacter())
        {

            text_nameFeedback.text = I2.Loc.LocalizationManager.GetTranslation("Menu/InvalidName", true, 0, true, false, null, null);
            createGameButton.interactable = false;
            return;
        }

        if (doesPathExist)
        {
            text_nameFeedback.text = I2.Loc.LocalizationManager.GetTranslation("Menu/NameExists", true, 0, true, false, null, null);
            createGameButton.interactable = false;
            return;
        }

        text_nameFeedback.text = string.Empty;
        createGameButton.interactable = true;
    }

    public override void Open()
    {
        base.Open();

        if (tabGroup == null)
        {
            Debug.LogError("TabGroup is null, add it in the newgame box");
        }

        // Opening the form selects the game mode of the tab that is currently chosen, through
        // GameModeValueManager.
        if (tabGroup.SelectedTabButton is TabButtonGameMode)
        {
            GameModeValueManager.SelectCurrentGameMode(((TabButtonGameMode)tabGroup.SelectedTabButton).ButtonGameMode);
        }
    }

    public void Button_Close()
    {
        Close();
    }

    public void Button_CreateNewGame()
    {
        GameManager.IsInNewGame = true;
        GameManager.FriendlyFire = toggle_FriendlyFire.isOn;
        // Only trailing whitespace is removed before the name is stored as the current save file.
        SaveAndLoad.CurrentGameFileName = inputfield_GameName.text.TrimEnd();
        network.HostGame(CheckAuthSettingFromDropdown(), inputfield_Password.text);
    }

    public void OnAllowFriendsToggle()
    {
        // Dropdown index 1 maps to ALLOW_NONE, which hides both the friendly-fire toggle and the
        // password field.
        toggle_FriendlyFire.gameObject.SetActive(CheckAuthSettingFromDropdown() != RequestJoinAuthSetting.ALLOW_NONE);
        inputfield_Password.gameObject.SetActive(CheckAuthSettingFromDropdown() != RequestJoinAuthSetting.ALLOW_NONE);
    }

    public RequestJoinAuthSetting CheckAuthSettingFromDropdown()
    {
        // Indices outside 0 to 2 match no case and keep this ALLOW_FRIENDS default.
        RequestJoinAuthSetting requestJoinAuthSetting = RequestJoinAuthSetting.ALLOW_FRIENDS;

        switch (authSettingDropdown.value)
        {
            case 0:
                requestJoinAuthSetting = RequestJoinAuthSetting.ALLOW_FRIENDS;
                break;
            case 1:
                requestJoinAuthSetting = RequestJoinAuthSetting.ALLOW_NONE;
                break;
            case 2:
                requestJoinAuthSetting = RequestJoinAuthSetting.ALLOW_ALL;
                break;
        }
        return requestJoinAuthSetting;
    }
}
