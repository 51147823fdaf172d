/*
 * Plays a radio sound while the held item is selected. Deselecting triggers the emitter's cue and
 * schedules a stop one second later. Selecting again before then stops the sound, cancels that
 * pending stop, and plays from the start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class HandHeld_Radio : MonoBehaviour
{
    public StudioEventEmitter eventEmitter_radioOn;
    public Network_Player player;
    public RadioStation radioStation;

    private Coroutine radioStop;

    public void Start()
    {
        player = ComponentManager<Network_Player>.Value;
        radioStation = FindObjectOfType<RadioStation>();
    }

    public void OnSelect()
    {
        TurnOnRadio();
    }

    public void OnDeSelect()
    {
        TurnOffRadio();
    }

    public void TurnOnRadio()
    {
        if(radioStop != null)
        {
            eventEmitter_radioOn.Stop();
            player.StopCoroutine(radioStop);
        }
        eventEmitter_radioOn.Play();
    }

    public void TurnOffRadio()
    {
        eventEmitter_radioOn.TriggerQue();
        if(player != null)
        {
            // The coroutine runs on the player, so the delayed stop is tied to the player's
            // lifetime, not this object's.
            radioStop = player.StartCoroutine(StopRadio(1f));
        }
    }

    private IEnumerator StopRadio(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        eventEmitter_radioOn.Stop();
    }
}
