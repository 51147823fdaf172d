/*
 * When an entity connects to this spawner, it applies the configured animator properties, plays
 * the open sound and schedules the close sound after durationTillClose seconds. Without an
 * animator nothing happens, including both sounds.
 */
using UnityEngine;
using FMOD;
using FMODUnity;

public class LandmarkEntitySpawner_Animator : LandmarkEntitySpawner
{
    [SerializeField] private Animator animator;
    [SerializeField] AnimatorPropertySetting_Legit animProperties;

    [SerializeField] private float durationTillClose = 2.1f;

    [EventRef]
    [SerializeField] string eventRef_openSpawner;

    [EventRef]
    [SerializeField] string eventRef_closeSpawner = string.Empty;

    Coroutine animLerpRoutine;

    public override void OnEntityConnectedToSpawner()
    {
        base.OnEntityConnectedToSpawner();

        if (animator != null)
        {
            animProperties.ApplyDataToAnimator(animator, animLerpRoutine);

            // An empty event reference means no sound is played.
            if(eventRef_openSpawner != string.Empty)
            {
                RuntimeManager.PlayOneShotSafe(eventRef_openSpawner, transform.position);
            }

            if (eventRef_closeSpawner != string.Empty)
            {
                // Invoke calls the method by name, so renaming PlayCloseSound would break the
                // close sound without a compile error.
                Invoke("PlayCloseSound", durationTillClose);
            }
        }
    }

    private void PlayCloseSound()
    {
        RuntimeManager.PlayOneShotSafe(eventRef_closeSpawner, transform.position);
    }
}
