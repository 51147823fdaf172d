/*
 * Lets a clicked journal note grow into a larger view and shrink back. Enlarging reparents the
 * note under a shared enhance point and animates its position and scale over a tenth of a second.
 * Shrinking animates it back to the layout captured in Awake. The static currentEnhancedNote
 * allows only one enlarged note at a time, and the journal UI reads it to restore or shrink that
 * note.
 */
using System.Collections;
using Steamworks;
using UnityEngine;
using UnityEngine.EventSystems;

public class NoteBookNote_Enhancer : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private float enhanceScale = 1.5f;
    [SerializeField]
    private Vector3 enhanceOffset = Vector3.zero;
    
    /// <summary>
    /// Cleared for 0.25 s after a shrink starts, so a quick second click cannot restart the
    /// animation.
    /// </summary>
    private bool canBeEnhanced = true;

    private bool isEnhanced;
    private Vector3 noteStartLocalPos;
    private Vector3 noteStartLocalScale;
    private Transform noteStartParent;
    private Canvas subCanvas;
    private int noteStartSiblingIndex;
    private Animator animator;

    public static bool IsEnhacedOnNote => currentEnhancedNote != null;
    /// <summary>
    /// Set as soon as enlarging begins and cleared only when the shrink ends or ResetToNormal runs,
    /// so other notes stay unclickable until then.
    /// </summary>
    public static NoteBookNote_Enhancer currentEnhancedNote;
    
    /// <summary>
    /// Static, so every note shares the parent found by the first note whose Start runs.
    /// </summary>
    static Transform enhancePoint;
    
    private void Awake()
    {
        animator = GetComponent<Animator>();
        canBeEnhanced = true;
        // The resting layout is recorded once here, and both ResetToNormal and the shrink
        // animation return to it.
        noteStartLocalPos = transform.localPosition;
        noteStartLocalScale = transform.localScale;
        noteStartParent = transform.parent;
        noteStartSiblingIndex = transform.GetSiblingIndex();
    }

    private void Start()
    {
        if (enhancePoint == null)
        {
            var book = ComponentManager<Network_Player>.Value.NoteBookUI;
            if (book != null)
            {
                enhancePoint = book.enhancePoint;
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Clicks on any other note are ignored while one note is enlarged.
        if ( currentEnhancedNote != null && currentEnhancedNote != this)
            return;
        
        ToggleEnhancement();
    }

    public void ResetToNormal()
    {
        // Stopping the coroutine first keeps a running animation from writing over the restored
        // layout on the next frame.
        StopAllCoroutines(); 
        isEnhanced = false; 
        canBeEnhanced = true;
        transform.SetParent(noteStartParent); 
        transform.SetSiblingIndex(noteStartSiblingIndex);
        transform.localPosition = noteStartLocalPos; 
        transform.localScale = noteStartLocalScale;
        if (currentEnhancedNote == this)
            currentEnhancedNote = null;
    }

    public void ToggleEnhancement()
    {
        if (canBeEnhanced)
        {
            isEnhanced = !isEnhanced;
            
            if (isEnhanced)
            {
                animator.enabled = false;
                currentEnhancedNote = this;
            }
            else
            {
                canBeEnhanced = false;
                // ResetEnhanceFlag re-enables toggling and the animator after 0.25 s, which
                // outlasts the 0.1 s shrink.
                Invoke(nameof(ResetEnhanceFlag), 0.25f);
            }

            StopAllCoroutines();
            StartCoroutine(RescaleNote());
        }
    }

    void ResetEnhanceFlag()
    {
        canBeEnhanced = true;
        animator.enabled = true;
    }
    
    IEnumerator RescaleNote()
    {
        var totalEnhanceTime = .1f;
        // Example: 0.05 s after the start, progress is 0.5 and the note sits halfway. Vector3.Lerp
        // clamps progress above 1, so the last frame lands exactly on the target.
        var startTime = Time.time;
        
        // Start values are read after reparenting, so the lerp runs in the new parent's local
        // space.
        transform.SetParentSafe(isEnhanced ? enhancePoint : noteStartParent);
        
        Vector3 startScale = transform.localScale;
        Vector3 targetScale = isEnhanced ? new Vector3(enhanceScale, enhanceScale, enhanceScale)
                                            : noteStartLocalScale;
        
        Vector3 startPosition = transform.localPosition;
        Vector3 targetPosition = isEnhanced ? (Vector3.zero + enhanceOffset) 
                                            : noteStartLocalPos;
        
        if (isEnhanced) GetComponent<Animator>().enabled = false;
        
        while (true)
        {
            var progress = (Time.time - startTime) / totalEnhanceTime;
            transform.localPosition = Vector3.Lerp(startPosition, targetPosition, progress);
            transform.localScale = Vector3.Lerp(startScale, targetScale, progress);

            if (progress >= 1f)
            {
                break;
            }
            
            yield return null;
        }

        if (!isEnhanced && currentEnhancedNote == this)
        {
            currentEnhancedNote = null;
        }

        if (!isEnhanced)
        {
            transform.SetSiblingIndex(noteStartSiblingIndex);
        }
    }
}
