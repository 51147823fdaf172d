/*
 * Plays a placement or retrieval one-shot at a position, picking the event from one of two
 * inspector lists by index. The lists are indexed separately, and an index outside a list throws.
 */
using FMODUnity;
using System.Collections.Generic;
using UnityEngine;

public class SoundPlayer_IntegerConnection : MonoBehaviour
{
    [SerializeField, FMODUnity.EventRef] private List<string> soundsPlacement;
    [SerializeField, FMODUnity.EventRef] private List<string> soundsRetrieval;

    public void PlaySoundPlacement(int index, Vector3 position)
    {
        FMODUnity.RuntimeManager.PlayOneShot(soundsPlacement[index], position);
    }
    public void PlaySoundRetrieval(int index, Vector3 position)
    {
        FMODUnity.RuntimeManager.PlayOneShot(soundsRetrieval[index], position);
    }
}
