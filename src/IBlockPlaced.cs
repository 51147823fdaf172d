/*
 * Internal interface with one parameterless callback, OnBlockPlacedInterface.
 */
using UnityEngine;

internal interface IBlockPlaced
{
	void OnBlockPlacedInterface();
}
