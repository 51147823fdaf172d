using System.Collections.Generic;
using UnityEngine;

// The ambient sound types SoundManager plays while the player is in this subregion.
public class SubregionComponent_Sound : MonoBehaviour
{
	public List<SubregionComponent_SoundType> soundTypes = new List<SubregionComponent_SoundType>();
}
