/*
 * Runs a closed-beta gate built from an NDA window, a key-entry window and a shared background.
 * Start restores the last entered key from PlayerPrefs into both the input field and
 * SteamKeyJumper.STEAMKEY. While the background is active, Update checks the typed key every frame
 * with SteamKeyValidity, shows a message for each failed result and enables the accept button only
 * for Valid. Accepting the NDA opens the key window or, when that window is turned off, hides the
 * background; accepting a key stores it and hides all three.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ClosedBetaWindow : MonoBehaviour
{
	private void Start()
	{
		SteamKeyJumper.STEAMKEY = (this.inputField_SteamKey.text = PlayerPrefs.GetString("BetaKeyInput", string.Empty));
	}

	private void Update()
	{
		if (this.window_background.activeInHierarchy)
		{
			SteamKeyResult steamKeyResult = this.steamKeyValidity.CheckKey(this.inputField_SteamKey.text);
			// An empty field clears the message even when the check reports a failure, though the
			// accept button still stays disabled.
			if (this.inputField_SteamKey.text.Length > 0)
			{
				switch (steamKeyResult)
				{
				case SteamKeyResult.NoMatch:
					this.errorText.text = "No matching key found";
					break;
				case SteamKeyResult.NoKeysAvailable:
					this.errorText.text = "No keys available";
					break;
				case SteamKeyResult.WrongFormat:
					this.errorText.text = "Wrong format, use: XXXXX-XXXXX-XXXXX";
					break;
				case SteamKeyResult.Error:
					this.errorText.text = "Unknown error";
					break;
				default:
					this.errorText.text = string.Empty;
					break;
				}
			}
			else
			{
				this.errorText.text = string.Empty;
			}
			this.button_acceptSteam.interactable = (steamKeyResult == SteamKeyResult.Valid);
		}
		if (this.window_NDA.activeInHierarchy)
		{
			// The NDA can be accepted only while the scrollbar value is 0.01 or below.
			this.button_acceptNDA.interactable = (this.ndaScrollbar.value <= 0.01f);
		}
	}

	public void Button_AcceptSteamKey()
	{
		SteamKeyJumper.STEAMKEY = this.inputField_SteamKey.text;
		PlayerPrefs.SetString("BetaKeyInput", SteamKeyJumper.STEAMKEY);
		this.window_NDA.gameObject.SetActive(false);
		this.window_steamKey.gameObject.SetActive(false);
		this.window_background.gameObject.SetActive(false);
	}

	public void Button_AcceptND()
	{
		this.window_NDA.gameObject.SetActive(false);
		if (this.useSteamKeyValidityWindow)
		{
			this.window_steamKey.gameObject.SetActive(true);
			return;
		}
		this.window_background.gameObject.SetActive(false);
	}

	public bool useSteamKeyValidityWindow;

	public SteamKeyValidity steamKeyValidity;

	public InputField inputField_SteamKey;

	public Button button_acceptSteam;

	public Button button_acceptNDA;

	public Scrollbar ndaScrollbar;

	public Text errorText;

	public GameObject window_NDA;

	public GameObject window_steamKey;

	public GameObject window_background;
}
