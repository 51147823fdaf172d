/*
 * Empty component whose only effect is to require a WaterVolumeSubtract on the same object.
 */
using PathCreation;
using UltimateWater;
using UnityEngine;

[RequireComponent(typeof(WaterVolumeSubtract))]
public class WaterVolumeSubtract_Raft : MonoBehaviour
{
}
