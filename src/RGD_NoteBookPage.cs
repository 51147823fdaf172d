/*
 * Saves one notebook page as an array of per-note records built from the page's notes and stored
 * under "Notes", then restores each record onto the page's matching live note.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class RGD_NoteBookPage : SerializableBehaviour
{
	public RGD_NoteBookNote[] Rgd_Notes
	{
		get
		{
			return this.rgd_notes;
		}
	}

	public RGD_NoteBookPage(NoteBookPage noteBookPage)
	{
		List<RGD_NoteBookNote> list = new List<RGD_NoteBookNote>();
		// One record per note returned by GetNotes, in the same order.
		foreach (NoteBookNote noteBook in noteBookPage.GetNotes())
		{
			RGD_NoteBookNote item = new RGD_NoteBookNote(noteBook);
			list.Add(item);
		}
		this.rgd_notes = list.ToArray();
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("Notes", this.rgd_notes);
	}

	public RGD_NoteBookPage(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		SerializationInfoEnumerator enumerator = info.GetEnumerator();
		while (enumerator.MoveNext())
		{
			string name = enumerator.Current.Name;
			if (name == "Notes")
			{
				this.rgd_notes = Helper.ObjToValue<RGD_NoteBookNote[]>(enumerator.Current.Value);
			}
		}
	}

	protected override void SetDefaults(StreamingContext sc)
	{
		this.rgd_notes = null;
	}

	public void RestoreNoteBookPage(NoteBookPage noteBookPage)
	{
		// Notes are looked up by saved noteIndex rather than array position, so a change in note
		// order on the page does not misassign unlock states.
		for (int i = 0; i < this.rgd_notes.Length; i++)
		{
			this.rgd_notes[i].RestoreNoteBookNote(noteBookPage.GetNoteFromNoteIndex(this.rgd_notes[i].noteIndex));
		}
	}

	[SerializeField]
	private RGD_NoteBookNote[] rgd_notes;
}
