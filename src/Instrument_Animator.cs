/*
 * Keeps a player's instrument-note animation flag on for a set time after the latest note, and
 * switches the full-body using-instrument pose. Each note records the time, sets the animator bool
 * and restarts one shared coroutine that clears it after playingAnimationDuration seconds.
 */
using System.Collections;
using UnityEngine;

public class Instrument_Animator
{
    private float latestPlayedTimeStamp;
    public float playingAnimationDuration = 0.5f;
    private Coroutine stopAnimRoutine;

    public Instrument_Animator(float playingAnimationDuration = 0.5f)
    {
        this.playingAnimationDuration = playingAnimationDuration;
    }

    public bool ShouldAnimate
    {
        get
        {

            if (Time.time - latestPlayedTimeStamp > playingAnimationDuration) return false;
            else return true;
        }
    }

    public void UpdatePlayingAnimationLogic(Network_Player player)
    {
        latestPlayedTimeStamp = Time.time;

        player.Animator.anim.SetBool("PlayingInstrumentNote", true);

        // if coroutine isn't null, stop the stop anim coroutine ((: 
        if (stopAnimRoutine != null)
        {
            // Only the latest note's timer clears the flag. With a duration of 0.5, notes at 0s
            // and 0.3s clear it at 0.8s rather than 0.5s.
            CoroutineManager.Singleton.StopCoroutine(stopAnimRoutine);
        }

        // start new coroutine to stop animation after duration. 
        stopAnimRoutine = CoroutineManager.Singleton.StartCoroutine(StopAnimation(player));
    }

    public IEnumerator StopAnimation(Network_Player player)
    {
        yield return new WaitForSeconds(playingAnimationDuration);
        if (player != null && player.Animator != null && player.Animator.anim != null)
            player.Animator.anim.SetBool("PlayingInstrumentNote", false);
    }

    public void SetIsUsedAnimation(Network_Player player, bool value)
    {
        if (player != null)
        {
            player.Animator.SetAnimation(value ? PlayerFullBodyAnimation.UsingInstrument_3 : PlayerFullBodyAnimation.None_0);
        }
    }
}
