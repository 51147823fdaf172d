/*
 * Saves and restores notebook progress: the unlocked page indexes and the page last open in the
 * local player's notebook UI. The first constructor snapshots live state, GetObjectData writes it
 * under "Pages" and "LatestIndex", the serialization constructor reads those keys back, and
 * RestoreNoteBook pushes them into the static list and the UI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class RGD_NoteBook : SerializableBehaviour
{
	public RGD_NoteBook(NoteBook noteBook)
	{
		// Copies the static list into an array, so later unlocks do not change this snapshot.
		this.unlockedIndexes = NoteBook.unlockedNoteBookIndexes.ToArray();
		NoteBookUI noteBookUI;
		// Unity's object test treats a destroyed UI as missing; latestIndex then stays at its
		// default 0.
		if (!ComponentManager<Network_Player>.Value.NoteBookUI)
		{
			noteBookUI = null;
		}
		else
		{
			noteBookUI = ComponentManager<Network_Player>.Value.NoteBookUI;
		}
		if (noteBookUI)
		{
			this.latestIndex = noteBookUI.GetCurrentPageIndex();
		}
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("Pages", this.unlockedIndexes);
		info.AddValue("LatestIndex", this.latestIndex);
	}

	public RGD_NoteBook(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		SerializationInfoEnumerator enumerator = info.GetEnumerator();
		while (enumerator.MoveNext())
		{
			string name = enumerator.Current.Name;
			// Entries are matched by name; any other key is ignored.
			if (!(name == "Pages"))
			{
				if (name == "LatestIndex")
				{
					this.latestIndex = Helper.ObjToValue<uint>(enumerator.Current.Value);
				}
			}
			else
			{
				this.unlockedIndexes = Helper.ObjToValue<int[]>(enumerator.Current.Value);
			}
		}
	}

	public void RestoreNoteBook(NoteBook noteBook)
	{
		if (this.unlockedIndexes != null)
		{
			// Appends to the existing static list without clearing it first.
			NoteBook.unlockedNoteBookIndexes.AddRange(this.unlockedIndexes);
		}
		Network_Player network_Player = ComponentManager<Network_Player>.Value;
		if (network_Player == null)
		{
			Debug.Log("Local player is null RGD_NoteBook.RestoreNoteBook()");
			return;
		}
		NoteBookUI noteBookUI = network_Player.NoteBookUI;
		if (noteBookUI != null)
		{
			noteBookUI.SetPageIndex(this.latestIndex);
			noteBookUI.UpdateAllNotesVisibility();
			// Every ChunkPointType value is re-evaluated for notebook achievements once the
			// restored pages are shown.
			Array values = Enum.GetValues(typeof(ChunkPointType));
			if (values != null)
			{
				foreach (object obj in values)
				{
					ChunkPointType chunkPointType = (ChunkPointType)obj;
					AchievementHandler.EvalueateNoteBookAchievement(chunkPointType, noteBookUI);
				}
				return;
			}
		}
		else
		{
			Debug.Log("Notebook UI null");
		}
	}

	protected override void SetDefaults(StreamingContext sc)
	{
		this.unlockedIndexes = null;
		this.latestIndex = 0U;
	}

	public int[] unlockedIndexes;

	public uint latestIndex;
}
