/*
 * Subscribes two handlers to CanvasHelper's static menu open and close events in Start, and
 * removes them in OnDestroy so the static events keep no reference to a destroyed component.
 */
using UnityEngine;

public class CanvasDisabler : MonoBehaviour
{
	private void Start()
	{
		CanvasHelper.MenuOpenEvent += CanvasHelper_MenuOpenEvent;
		CanvasHelper.MenuCloseEvent += CanvasHelper_MenuCloseEvent;
	}

	private void OnDestroy()
	{
		CanvasHelper.MenuOpenEvent -= CanvasHelper_MenuOpenEvent;
		CanvasHelper.MenuCloseEvent -= CanvasHelper_MenuCloseEvent;
	}

	private void CanvasHelper_MenuOpenEvent(MenuType menuType)
	{
	}

	private void CanvasHelper_MenuCloseEvent(MenuType menuType)
	{
	}
}
