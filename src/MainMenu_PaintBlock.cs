/*
 * Paints a menu Block at Start with up to two sets of color, pattern color and pattern.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class MainMenu_PaintBlock : MonoBehaviour
{
	/// <summary>
	/// Data saved under the field name color loads into colorA.
	/// </summary>
	[FormerlySerializedAs("color")]
	[SerializeField]
	private SO_ColorValue colorA;
	[SerializeField]
	private SO_ColorValue colorB;
	[SerializeField]
	private SO_ColorValue patternColorA;
	[SerializeField]
	private SO_ColorValue patternColorB;
	[SerializeField]
	private SO_Pattern pattern1;
	[SerializeField]
	private SO_Pattern pattern2;
	
	private void Start()
	{
		Block block = GetComponent<Block>();
		if(block != null)
		{
			// Each set is applied only if its base or pattern color is assigned; a set with no
			// pattern passes index 0.
			if(colorA != null || patternColorA != null)
			{
				block.SetInstanceColorAndPattern(colorA, patternColorA, 1, pattern1 == null ? 0 : pattern1.uniquePatternIndex);
			}

			if (colorB != null || patternColorB != null)
			{
				block.SetInstanceColorAndPattern(colorB, patternColorB, 2, pattern2 == null ? 0 : pattern2.uniquePatternIndex);
			}
		}
	}
}
