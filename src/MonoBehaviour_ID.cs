/*
 * Base component giving a settable numeric object index and overridable save hooks that return
 * null unless a subclass supplies save data.
 */
using System; using System.Collections.Generic;
using Steamworks;
using UnityEngine;


public class MonoBehaviour_ID : MonoBehaviour
{
	public uint ObjectIndex
	{
		get
		{
			return this.objectIndex;
		}
		set
		{
			this.objectIndex = value;
		}
	}

	public virtual RGD Serialize_Save()
	{
		return null;
	}

	public virtual List<RGD> Serialize_SaveMultiple()
	{
		return null;
	}

	protected virtual void OnDestroy()
	{
	}

	private uint objectIndex;
}
