/*
 * Packs each sign's object index and text into two parallel arrays for a joining player, and on
 * arrival gives each local sign the text stored under its index.
 */
using System;

/// <summary>
/// The texts of all signs and name tags, sent to a player who joins.
/// </summary>
[Serializable]
public class Message_Sign_Create : Message_NetworkBehaviour
{
	public uint[] objectIndexes;
	public string[] texts;

	public Message_Sign_Create(Messages type, MonoBehaviour_Network behaviour, TextWriterObject[] textWriterObjects) : base(type, behaviour)
	{
		objectIndexes = new uint[textWriterObjects.Length];
		texts = new string[textWriterObjects.Length];
		for (int i = 0; i < textWriterObjects.Length; i++)
		{
			objectIndexes[i] = textWriterObjects[i].ObjectIndex;
			texts[i] = textWriterObjects[i].GetText();
		}
	}

	public void RestoreSigns(TextWriterObject[] textWriterObjects)
	{
		foreach (TextWriterObject textWriterObject in textWriterObjects)
		{
			// Signs are matched by object index, not by array position. A sign whose index was not
			// sent keeps its text, and with duplicate indexes the first entry wins.
			int index = Array.IndexOf(objectIndexes, textWriterObject.ObjectIndex);
			if (index >= 0)
			{
				textWriterObject.SetText(texts[index], true);
			}
		}
	}
}
