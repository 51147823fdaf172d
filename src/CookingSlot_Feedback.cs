/*
 * Shows a cooking slot's state in animation, sound and particles. Slot change and modify events
 * update the cached item and completion flags, open the hatch animator while the slot is empty and
 * play the matching hatch sound on each event. Particles run only while a battery is present and
 * on, an item is in the slot and it is not complete. Battery state changes reuse the cached flags
 * to restart or stop the particles.
 */
using UnityEngine;

public class CookingSlot_Feedback : MonoBehaviour
{
    [SerializeField]
    private Animator animator;

    [SerializeField]
    private ParticleSystem particleSystem;

    [SerializeField]
    private CookingSlot cookingSlot;

    [SerializeField]
    [FMODUnity.EventRef]
    private string eventEmitter_HatchUp;

    [SerializeField]
    [FMODUnity.EventRef]
    private string eventEmitter_HatchDown;

    [SerializeField]
    private Battery battery;

    /// <summary>
    /// Cached from the last slot event so OnBatteryChange can decide without reading the slot.
    /// </summary>
    private bool hasItemInSlot = false;
    private bool isComplete = false;
    #region Private Methods

    private void Awake()
    {
        cookingSlot.OnChangeEvent += SlotChanged;
        cookingSlot.OnSlotModified += SlotChanged;
        if (battery != null)
        {
            battery.OnStateChange += OnBatteryChange;
        }
    }

    private void OnDestroy()
    {
        cookingSlot.OnChangeEvent -= SlotChanged;
        cookingSlot.OnSlotModified -= SlotChanged;
        if (battery != null)
        {
            battery.OnStateChange -= OnBatteryChange;
        }
    }

    #endregion

    private void SlotChanged(CookingSlot slot)
    {
        hasItemInSlot = slot.CurrentItem != null;
        isComplete = slot.IsComplete;
        if (animator != null)
        {
            // Open is true while the slot is empty and false once an item is in.
            animator.SetBool("Open", !hasItemInSlot);
            if (hasItemInSlot)
            {
                FMODUnity.RuntimeManager.PlayOneShotSafe(eventEmitter_HatchDown, animator.transform.position);
            }
            else
            {
                FMODUnity.RuntimeManager.PlayOneShotSafe(eventEmitter_HatchUp, animator.transform.position);
            }
        }
        // With no battery assigned, the particles are never started or stopped here.
        if (battery != null && battery.On && particleSystem != null)
        {
            if (hasItemInSlot && !isComplete)
            {
                particleSystem.Play();
                // Returns early so the running particles are not stopped again below.
                return;
            }
            particleSystem.Stop();

        }

        if (battery != null && !battery.On && particleSystem != null)
        {
            particleSystem.Stop();
        }
    }

    /// <summary>
    /// Particles play only if the last slot event left an unfinished item in the slot and the
    /// battery is now on.
    /// </summary>
    private void OnBatteryChange()
    {
        if (battery.On && !isComplete && hasItemInSlot)
        {
            particleSystem.PlaySafe();
            return;
        }
        particleSystem.StopSafe();
    }
}
