/*
 * Plays a cutscene as a timed coroutine on the shared CoroutineManager. The component registers
 * itself in ComponentManager on Awake, and Start loads every SO_Cutscene asset found under
 * Resources for lookup by type. PlayCutscene applies the music settings and stops any running
 * slideshow before it starts a new one. The slideshow opens the cutscene menu, hides the UI,
 * starts the animator, and locks the local player while the voice plays, then unlocks the player
 * and restores the UI when the cutscene's time runs out.
 */
using System.Collections;
using UnityEngine;

public class CutsceneManager : MonoBehaviour
{
    [SerializeField] private Animator cutsceneAnimator;
    [SerializeField] private Dialogue dialogue;
    [SerializeField] private Helper_PlayCutsceneMusic cutsceneMusic;

    /// <summary>
    /// Stays null until Start has run, so type lookups before that return null.
    /// </summary>
    private SO_Cutscene[] cutscenes;
    private Coroutine slideRoutine;
    private CanvasHelper canvas;
    private Network_Player localPlayer;

    private void Awake()
    {
        ComponentManager<CutsceneManager>.Value = this;
    }
    private void Start()
    {
        localPlayer = ComponentManager<Network_Player>.Value;
        canvas = ComponentManager<CanvasHelper>.Value;
        cutscenes = Resources.LoadAll<SO_Cutscene>("SO_Cutscene");
    }

    public void PlayCutscene(SO_Cutscene cutscene)
    {
        if (cutscene != null)
        {
            if (cutsceneMusic != null)
            {
                cutsceneMusic.ApplyMusicSettings();
            }
            StopSlideShow();
            // The coroutine is hosted by CoroutineManager rather than this component, and its
            // handle is kept so StopSlideShow can stop it.
            slideRoutine = CoroutineManager.Singleton.AddCoroutine(ShowSlides(cutscene));
        }
    }

    public SO_Cutscene GetCutsceneFromType(CutsceneType type)
    {
        if (cutscenes == null) { return null; }
        foreach (SO_Cutscene cutscene in cutscenes)
        {
            if (cutscene == null) { continue; }
            // Returns the first loaded asset with a matching type, so if two assets share a type,
            // which one wins depends on load order.
            if (cutscene.type == type) { return cutscene; }
        }

        return null;
    }
    private void StopSlideShow()
    {
        if (slideRoutine != null)
        {
            CoroutineManager.Singleton.StopCoroutine(slideRoutine);
            slideRoutine = null;
        }
        // The voice is cancelled and the menu closed even when no routine was running.
        dialogue.CancelVoice();
        canvas.CloseMenu(MenuType.Cutscene);
    }

    /// <summary>
    /// Passing true disables mouse look, the character controller and free movement, and hides the
    /// held item. Passing false restores them and reselects the hotbar slot.
    /// PlayerItemManager.IsBusy is a static flag that mirrors the lock.
    /// </summary>
    private void LockPlayer(Network_Player player, bool value)
    {
        player.PlayerScript.SetMouseLookScripts(!value);
        player.PersonController.controller.enabled = !value;
        player.PersonController.IsMovementFree = !value;
        if (value)
        {
            player.PlayerItemManager.HideItemInHand();
        }
        else
        {
            player.Inventory.hotbar.ReselectCurrentSlot();
        }
        PlayerItemManager.IsBusy = value;
    }

    IEnumerator ShowSlides(SO_Cutscene cutscene)
    {
        // Fetched again here in case the player was not yet registered when Start ran.
        if (localPlayer == null)
        {
            localPlayer = ComponentManager<Network_Player>.Value;
        }
        canvas.OpenMenuCloseOther(MenuType.Cutscene, false);
        canvas.SetUIState(false);
        cutsceneAnimator.SetTrigger("Play");
        yield return new WaitForSeconds(cutscene.startVoiceDelay);
        ForceDayTime();
        LockPlayer(localPlayer, true);
        dialogue.PlayVoice(cutscene.voiceData, null, -1);
        yield return new WaitForSeconds(cutscene.lockPlayerDuration);
        LockPlayer(localPlayer, false);
        // Waits for the part of cutsceneDuration left after the lock. For example, a duration of
        // 20 and a lock of 15 wait 5 more seconds, and a lock of 25 clamps the wait to 0.
        // startVoiceDelay is not counted in cutsceneDuration.
        yield return new WaitForSeconds(Mathf.Clamp(cutscene.cutsceneDuration - cutscene.lockPlayerDuration, 0, float.MaxValue));
        canvas.CloseMenu(MenuType.Cutscene);
        canvas.SetUIState(true);
        AchievementHandler.UnlockAchievement(AchievementType.ach_finalCutscene);
    }

    private void ForceDayTime()
    {
        var azureSky = ComponentManager<UnityEngine.AzureSky.AzureSkyController>.Value;
        if (azureSky != null)
        {
            // Only the hour is set, so any minutes already on the clock are kept.
            azureSky.timeOfDay.hour = 12; //force day
        }
    }
}
