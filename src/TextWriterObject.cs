using Steamworks;
using TMPro;
using UnityEngine;

/// <summary>
/// Text on a sign or a name tag, shared over the network under the object index of the block or
/// entity it belongs to. While a player edits it (Sign_StartEdit .. Sign_OnEdit/Sign_EndEdit)
/// the typed text shows live; an aborted edit goes back to the text from before.
/// </summary>
public class TextWriterObject : MonoBehaviour_ID_Network
{
	public int maxLineCount = 4;
	public int maxLineCharacterCount = 20;
	[SerializeField]
	private TMP_Text textField;

	private string text = string.Empty;
	private string savedText = string.Empty;
	private bool isBeingEdited;
	private bool initialized;

	public bool IsBeingEdited => isBeingEdited;

	/// <summary> Takes the object index of the block or entity the text belongs to and joins the network. </summary>
	public void Initialize(MonoBehaviour_ID owner)
	{
		if (initialized)
		{
			NetworkIDManager.RemoveNetworkID(this, typeof(TextWriterObject));
		}
		ObjectIndex = owner.ObjectIndex;
		NetworkIDManager.AddNetworkID(this, typeof(TextWriterObject));
		initialized = true;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (initialized)
		{
			NetworkIDManager.RemoveNetworkID(this, typeof(TextWriterObject));
		}
	}

	public string GetText()
	{
		return text;
	}

	/// <summary> Shows the text; saveText also keeps it as the text an aborted edit returns to. </summary>
	public void SetText(string newText, bool saveText = false)
	{
		text = newText ?? string.Empty;
		if (textField != null)
		{
			textField.text = text;
		}
		if (saveText)
		{
			savedText = text;
		}
	}

	public void SetIsBeingEdited(bool newIsBeingEdited)
	{
		if (newIsBeingEdited && !isBeingEdited)
		{
			savedText = text;
		}
		else if (!newIsBeingEdited && isBeingEdited)
		{
			SetText(savedText);
		}
		isBeingEdited = newIsBeingEdited;
	}

	public void OnEditText(string newText)
	{
		SetText(newText, true);
		SetIsBeingEdited(false);
	}

	/// <summary> Sets the text here and on every peer. </summary>
	public void SetTextNetworked(string newText)
	{
		SetText(newText, true);
		Network_Player localPlayer = ComponentManager<Network_Player>.Value;
		Message_OnEditText message = new Message_OnEditText(Messages.Sign_OnEdit, localPlayer.Network.NetworkIDManager, this);
		if (Raft_Network.IsHost)
		{
			localPlayer.Network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
		else
		{
			localPlayer.SendP2P(message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		switch (msg.Type)
		{
			case Messages.Sign_StartEdit:
				SetIsBeingEdited(true);
				return true;
			case Messages.Sign_EndEdit:
				SetIsBeingEdited(false);
				return true;
			case Messages.Sign_OnEdit:
				OnEditText((msg as Message_OnEditText).newText);
				return true;
		}
		return base.Deserialize(msg, remoteID);
	}

	public override RGD Serialize_Save()
	{
		return initialized ? new RGD_TextWriterObject(RGDType.ID_TextWriterObject, this) : null;
	}
}
