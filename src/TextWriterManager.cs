/*
 * Drives the on-screen editor for a TextWriterObject. StartWriting locks player movement, loads
 * the object's text and focuses the input field. While the TextWriter menu is open, Update keeps
 * the field focused, enforces the object's line and character limits and previews the text on the
 * object. Cancel aborts and sends an end-edit message. Return without left shift finishes: it
 * saves the text and sends an edit message, which the host also applies locally.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextWriterManager : MonoBehaviour
{
	[SerializeField]
	private InputField inputField;

	private TextWriterObject currentTextWriterObj;

	private CanvasHelper canvas;

	private Network_Player localPlayer;

	public bool IsWriting
	{
		get
		{
			if (currentTextWriterObj != null)
			{
				return CanvasHelper.ActiveMenu == MenuType.TextWriter;
			}
			return false;
		}
	}

	private void Awake()
	{
		ComponentManager<TextWriterManager>.Value = this;
	}

	private void Start()
	{
		canvas = ComponentManager<CanvasHelper>.Value;
		localPlayer = ComponentManager<Network_Player>.Value;
	}

	private void Update()
	{
		if (!IsWriting)
		{
			return;
		}
		if (!inputField.isFocused)
		{
			inputField.ActivateInputField();
		}
		string text = inputField.text;
		string[] array = text.Split('\n');
		int num = array.Length;
		// Once the line count reaches maxLineCount, Return submits instead of adding a newline.
		// With a limit of 3, two lines still let Return add a third line; three lines make it
		// submit.
		inputField.lineType = ((num < currentTextWriterObj.maxLineCount) ? InputField.LineType.MultiLineNewline : InputField.LineType.MultiLineSubmit);
		string text2 = string.Empty;
		bool flag = false;
		for (int i = 0; i < array.Length; i++)
		{
			string text3 = array[i];
			// Overlong lines are cut to maxLineCharacterCount, and the field is rewritten only
			// when something was cut.
			if (text3.Length > currentTextWriterObj.maxLineCharacterCount)
			{
				text3 = text3.Substring(0, currentTextWriterObj.maxLineCharacterCount);
				flag = true;
			}
			if (i != 0)
			{
				text2 += "\n";
			}
			text2 += text3;
		}
		if (flag)
		{
			inputField.text = text2;
		}
		currentTextWriterObj.SetText(inputField.text);
		if (MyInput.GetButtonDown("Cancel"))
		{
			AbortTyping();
		}
		else if (Input.GetKeyDown(KeyCode.Return) && !Input.GetKey(KeyCode.LeftShift))
		{
			Button_Finished();
		}
	}

	public void AbortTyping()
	{
		if (IsWriting)
		{
			// Item use is freed only when the player is not carrying something.
			if (!localPlayer.CarryingComponent.IsCarrying)
			{
				PlayerItemManager.IsBusy = false;
			}
			currentTextWriterObj.SetIsBeingEdited(newIsBeingEdited: false);
			canvas.CloseMenu(MenuType.TextWriter);
			localPlayer.PersonController.IsMovementFree = true;
			Message_NetworkBehaviour_ID message = new Message_NetworkBehaviour_ID(Messages.Sign_EndEdit, localPlayer.Network.NetworkIDManager, currentTextWriterObj.ObjectIndex);
			if (Raft_Network.IsHost)
			{
				localPlayer.Network.RPC(message, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
			else
			{
				localPlayer.SendP2P(message, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
			currentTextWriterObj = null;
		}
	}

	public void Button_Finished()
	{
		if (!localPlayer.CarryingComponent.IsCarrying)
		{
			PlayerItemManager.IsBusy = false;
		}
		currentTextWriterObj.SetText(inputField.text, saveText: true);
		canvas.CloseMenu(MenuType.TextWriter);
		localPlayer.PersonController.IsMovementFree = true;
		Message_OnEditText message = new Message_OnEditText(Messages.Sign_OnEdit, localPlayer.Network.NetworkIDManager, currentTextWriterObj);
		if (Raft_Network.IsHost)
		{
			localPlayer.Network.RPC(message, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			// Only the host applies the edit locally here; a client just sends the message to the
			// host.
			currentTextWriterObj.OnEditText(message.newText);
		}
		else
		{
			localPlayer.SendP2P(message, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
		currentTextWriterObj = null;
	}

	public void StartWriting(TextWriterObject textWriterObj)
	{
		if (!IsWriting)
		{
			if (localPlayer == null)
			{
				localPlayer = ComponentManager<Network_Player>.Value;
			}
			PlayerItemManager.IsBusy = true;
			currentTextWriterObj = textWriterObj;
			localPlayer.PersonController.IsMovementFree = false;
			inputField.text = textWriterObj.GetText();
			inputField.ActivateInputField();
		}
	}
}
