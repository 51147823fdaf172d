/*
 * Holds helpers shared by tiki pole pieces. They collect the pieces stacked below one piece with a
 * downward raycast, check them against an expected order of piece types, and look a piece up by
 * its type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TikiPole_Piece : MonoBehaviour
{
	/// <summary>
	/// Fails on a length mismatch or any null entry. Otherwise each position must hold exactly the
	/// expected type.
	/// </summary>
	protected bool DoesOrderMatch(TikiPole_Piece[] tikiPoles, TikiPole_Piece.TIKIPIECEINDEX[] targetTikiPoleStructure)
	{
		if (tikiPoles.Length != targetTikiPoleStructure.Length)
		{
			return false;
		}
		for (int i = 0; i < tikiPoles.Length; i++)
		{
			TikiPole_Piece tikiPole_Piece = tikiPoles[i];
			if (tikiPole_Piece == null)
			{
				return false;
			}
			if (tikiPole_Piece.tikiPoleIndex != targetTikiPoleStructure[i])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Returns the first piece of the given type, or null when no piece matches.
	/// </summary>
	protected TikiPole_Piece GetTikiPieceByTikiIndex(TikiPole_Piece[] tikis, TikiPole_Piece.TIKIPIECEINDEX index)
	{
		foreach (TikiPole_Piece tikiPole_Piece in tikis)
		{
			if (tikiPole_Piece.tikiPoleIndex == index)
			{
				return tikiPole_Piece;
			}
		}
		return null;
	}

	protected TikiPole_Piece[] FindTikisUnderneath(float range, bool includeSelf = true)
	{
		RaycastHit[] array = Physics.RaycastAll(base.transform.position, Vector3.down, range, LayerMasks.MASK_Block, QueryTriggerInteraction.Collide);
		// RaycastAll returns hits in no guaranteed order, so they are sorted nearest first to give
		// a top-down stack.
		Array.Sort<RaycastHit>(array, (RaycastHit x, RaycastHit y) => x.distance.CompareTo(y.distance));
		List<TikiPole_Piece> list = new List<TikiPole_Piece>();
		foreach (RaycastHit raycastHit in array)
		{
			if (!(raycastHit.collider == null))
			{
                // The piece component is taken from the collider's parent transform, not from the
                // collider itself. Trigger colliders count too.
                TikiPole_Piece component = raycastHit.collider.transform.parent.GetComponent<TikiPole_Piece>();
				if (component != null)
				{
					list.Add(component);
				}
			}
		}
		if (includeSelf)
		{
			// The caller is put at index 0, ahead of every hit.
			list.Insert(0, this);
		}
		return list.ToArray();
	}

	public Block block;

	[SerializeField]
	private TikiPole_Piece.TIKIPIECEINDEX tikiPoleIndex;

	public enum TIKIPIECEINDEX
	{
		FEET,
		MID1,
		MID2,
		HEAD
	}
}
