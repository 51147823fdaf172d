/*
 * A component whose Start does nothing; it holds no state.
 */
using UnityEngine;
using Steamworks;

public class NametagToSign : MonoBehaviour
{
    private void Start()
    {
    }
}
