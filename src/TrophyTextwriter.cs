/*
 * While the player's ray rests on it, each frame shows a localized prompt with the keybind's main
 * key and polls that key. On a press it hides the prompt, opens the text writer menu, starts
 * writing on the TextWriterObject, marks it as being edited and sends Sign_StartEdit: the host
 * broadcasts it to the others, and a client sends it through its player. The showingText flag
 * records whether this component put the prompt up, so hiding clears only text it showed.
 */
using Steamworks;
using UnityEngine;

/// <summary>
/// The rename prompt of a sign, trophy or carried pet: shows "rename" and, on the key, opens the
/// text writer on its TextWriterObject and tells the other peers it is being edited.
/// </summary>
public class TrophyTextwriter : MonoBehaviour, IRaycastable
{
	[SerializeField]
	private TextWriterObject textWriterObject;
	[SerializeField]
	private string keybindName = "Interact";
	[SerializeField]
	private string localizationTerm = "Game/Rename";

	private bool showingText;

	public bool GetIsBeingEdited()
	{
		return textWriterObject != null && textWriterObject.IsBeingEdited;
	}

	public void DisplayRenamePrompt(bool show, string keybind, int textIndex, bool hideOthers, string term)
	{
		DisplayTextManager displayText = ComponentManager<DisplayTextManager>.Value;
		if (displayText == null)
		{
			return;
		}
		// Once the text is being edited or any menu is open, the else branch hides a prompt this
		// component showed, so opening a menu clears the prompt on the next rayed frame.
		if (show && !GetIsBeingEdited() && CanvasHelper.ActiveMenu == MenuType.None)
		{
			displayText.ShowText(Helper.GetTerm(term, false), MyInput.Keybinds[keybind].MainKey, textIndex, 0, hideOthers);
			showingText = true;
		}
		else if (showingText)
		{
			displayText.HideDisplayTexts();
			showingText = false;
		}
	}

	public void CheckForInteractInput(string keybind)
	{
		if (textWriterObject == null || GetIsBeingEdited() || CanvasHelper.ActiveMenu != MenuType.None || !MyInput.GetButtonDown(keybind))
		{
			return;
		}
		// The prompt is hidden before the menu opens, and from then on GetIsBeingEdited is true,
		// so further rays cannot show it again until editing ends.
		DisplayRenamePrompt(false, keybind, 0, false, localizationTerm);
		ComponentManager<CanvasHelper>.Value.OpenMenuCloseOther(MenuType.TextWriter);
		ComponentManager<TextWriterManager>.Value.StartWriting(textWriterObject);
		textWriterObject.SetIsBeingEdited(true);
		Network_Player localPlayer = ComponentManager<Network_Player>.Value;
		Message_NetworkBehaviour_ID message = new Message_NetworkBehaviour_ID(Messages.Sign_StartEdit, localPlayer.Network.NetworkIDManager, textWriterObject.ObjectIndex);
		if (Raft_Network.IsHost)
		{
			localPlayer.Network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
		else
		{
			localPlayer.SendP2P(message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}

	void IRaycastable.OnIsRayed()
	{
		DisplayRenamePrompt(true, keybindName, 0, true, localizationTerm);
		// Showing comes first, so a press in the same frame shows the prompt and hides it again at
		// once.
		CheckForInteractInput(keybindName);
	}

	void IRaycastable.OnRayEnter()
	{
	}

	void IRaycastable.OnRayExit()
	{
		DisplayRenamePrompt(false, keybindName, 0, false, localizationTerm);
	}
}
