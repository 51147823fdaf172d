using System;

/// <summary>
/// The finished text of a sign or name tag (Sign_OnEdit), for the TextWriterObject with the object index.
/// </summary>
[Serializable]
public class Message_OnEditText : Message_NetworkBehaviour_ID
{
	public string newText;

	public Message_OnEditText(Messages type, MonoBehaviour_Network behaviour, TextWriterObject textWriterObject) : base(type, behaviour, textWriterObject.ObjectIndex)
	{
		newText = textWriterObject.GetText();
	}
}
