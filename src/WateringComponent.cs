/*
 * An empty MonoBehaviour with no behavior of its own.
 */
using UnityEngine;
using Steamworks;

public class WateringComponent : MonoBehaviour
{
}
