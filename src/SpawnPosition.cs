/*
 * Holds spawn offset sizes. Each read of a Random property draws a fresh value between minus and
 * plus the size; a horizontalSize of 5 gives a value from -5 to 5.
 */
using UnityEngine;

[System.Serializable]
public class SpawnPosition
{
	public float RandomHorizontalSize => UnityEngine.Random.Range(-this.horizontalSize, this.horizontalSize);

	public float RandomVerticalSize => UnityEngine.Random.Range(-this.verticalSize, this.verticalSize);

	public float horizontalOffset;
	public float horizontalSize;
	public float verticalSize;
}
