/*
 * Adds pointer handling to a cost entry. Enter and exit toggle an optional hover image and raise
 * matching callbacks, and a click raises its callback. All three handlers do nothing while the
 * base class marks the entry as unaffordable, so a hover image shown before that change stays
 * until the next allowed exit.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class UI_Cost_Interactable : UI_Cost, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    [SerializeField] protected GameObject hoverImage;

    public Action<UI_Cost_Interactable> OnPointerEnter;
    public Action<UI_Cost_Interactable> OnPointerExit;
    public Action<UI_Cost_Interactable> OnPointerClick;

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        if (!isValidForInteract) return;
        SetHoverImageActive();
        OnPointerEnter?.Invoke(this);
    }

    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
        if (!isValidForInteract) return;
        SetHoverImageInactive();
        OnPointerExit?.Invoke(this);
    }

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        if (!isValidForInteract) return;
        OnPointerClick?.Invoke(this);
    }

    protected virtual void SetHoverImageActive()
    {
        if (hoverImage != null)
        {
            hoverImage.SetActiveSafe(true);
        }
    }

    protected virtual void SetHoverImageInactive()
    {
        if (hoverImage != null)
        {
            hoverImage.SetActiveSafe(false);
        }
    }
}
