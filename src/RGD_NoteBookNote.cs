/*
 * Holds one notebook note's save data, its index and unlocked flag, written under "NoteIndex" and
 * "IsUnlocked" and read back by name in the serialization constructor.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class RGD_NoteBookNote : SerializableBehaviour
{
	public RGD_NoteBookNote(NoteBookNote noteBook)
	{
		this.noteIndex = noteBook.noteIndex;
		this.isUnlocked = noteBook.isUnlocked;
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("NoteIndex", this.noteIndex);
		info.AddValue("IsUnlocked", this.isUnlocked);
	}

	public RGD_NoteBookNote(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		SerializationInfoEnumerator enumerator = info.GetEnumerator();
		while (enumerator.MoveNext())
		{
			string name = enumerator.Current.Name;
			if (!(name == "NoteIndex"))
			{
				if (name == "IsUnlocked")
				{
					this.isUnlocked = Helper.ObjToValue<bool>(enumerator.Current.Value);
				}
			}
			else
			{
				this.noteIndex = Helper.ObjToValue<int>(enumerator.Current.Value);
			}
		}
	}

	/// <summary>
	/// Resets to index 0 and locked.
	/// </summary>
	protected override void SetDefaults(StreamingContext sc)
	{
		this.noteIndex = 0;
		this.isUnlocked = false;
	}

	/// <summary>
	/// Only the unlocked flag is written back; noteIndex is used by the owning page to find which
	/// live note to pass here.
	/// </summary>
	public void RestoreNoteBookNote(NoteBookNote noteBookNote)
	{
		noteBookNote.isUnlocked = this.isUnlocked;
	}

	public int noteIndex;

	public bool isUnlocked;
}
