/*
 * Keeps which menu is open in one static field, ActiveMenu, which other scripts read to block
 * interaction while a menu is up. OpenMenu sets it, shows the cursor and then raises
 * MenuOpenEvent. CloseMenu clears it, locks the cursor and raises MenuCloseEvent, but only when
 * the menu being closed is the active one. The HUD setters do nothing when their UI reference is
 * unassigned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/*
 * The game canvas: which menu is open (one at a time, ActiveMenu), opening and closing menus with
 * the cursor following them, and the HUD parts that other scripts drive (stat sliders, the
 * load/aim circle, the prompts, the save icon, fades and overlays).
 */
public class CanvasHelper : MonoBehaviour
{
	/// <summary>
	/// Static, so it can be read without the canvas instance; Awake sets it back to None because a
	/// static outlives any one canvas.
	/// </summary>
	public static MenuType ActiveMenu = MenuType.None;
	public static event Action<MenuType> MenuOpenEvent;
	public static event Action<MenuType> MenuCloseEvent;

	[SerializeField] private List<GameMenu> menus = new List<GameMenu>();
	[SerializeField] private GameObject hudParent;

	public DisplayTextManager displayTextManager;
	public bool hostDisconnected;

	[Header("Stats")]
	public UISlider_Stat healthSlider;
	public UISlider_Stat hungerSlider;
	public UISlider_Stat thirstSlider;
	public UISlider_Stat bonusHealthSlider;
	public UISlider_Stat bonusHungerSlider;
	public UISlider_Stat bonusThirstSlider;
	public GameObject bonusHealthBackground;
	public GameObject bonusHungerBackground;
	public GameObject bonusThirstBackground;
	[SerializeField] private UISlider_Stat fatigueSlider;

	[Header("Aim and load circle")]
	[SerializeField] private Image loadCircle;
	[SerializeField] private Animator loadCircleAnimator;
	[SerializeField] private Image aimImage;
	[SerializeField] private Animator aimCircleAnimator;
	[SerializeField] private Sprite[] aimSprites = new Sprite[0];

	[Header("Overlays")]
	public GameObject binocularImage;
	public GameObject hazmatSuitImage;
	public FadePanel genericBlackFade;
	[SerializeField] private GameObject saveGameIcon;

	private Coroutine saveGameIconCoroutine;

	public bool CanOpenMenu
	{
		// False while any menu is open or after the host has disconnected.
		get { return ActiveMenu == MenuType.None && !hostDisconnected; }
	}

	private void Awake()
	{
		ComponentManager<CanvasHelper>.Value = this;
		ActiveMenu = MenuType.None;
		if (displayTextManager == null)
		{
			displayTextManager = GetComponentInChildren<DisplayTextManager>(true);
		}
		// Every listed menu starts hidden so that its visibility matches ActiveMenu being None.
		foreach (GameMenu menu in menus)
		{
			menu.SetOpen(false);
		}
		saveGameIcon.SetActiveSafe(false);
		SetLoadCircle(false);
	}

	#region Menus
	public GameMenu GetMenu(MenuType menuType)
	{
		// Gives the first listed menu of that type, or null when none is listed.
		return menus.Find(menu => menu.menuType == menuType);
	}

	/// <summary>
	/// Opens a menu over whatever is open and makes it the active one.
	/// </summary>
	public void OpenMenu(MenuType menuType, bool playSound = true)
	{
		GameMenu menu = GetMenu(menuType);
		if (menu != null)
		{
			menu.SetOpen(true);
		}
		// ActiveMenu is set even when no GameMenu of that type exists. The previous menu is not
		// closed here; OpenMenuCloseOther does that.
		ActiveMenu = menuType;
		Helper.SetCursorVisibleAndLockState(true, CursorLockMode.None);
		if (playSound)
		{
			SoundManager soundManager = ComponentManager<SoundManager>.Value;
			if (soundManager != null)
			{
				soundManager.PlayUI_OpenMenu();
			}
		}
		MenuOpenEvent?.Invoke(menuType);
	}

	/// <summary>
	/// Closes the open menu and opens this one. Nothing but the pause menu opens once the host is gone.
	/// </summary>
	public bool OpenMenuCloseOther(MenuType menuType, bool playSound = true)
	{
		if (hostDisconnected && menuType != MenuType.PauseMenu)
		{
			// False tells the caller nothing was opened.
			return false;
		}
		// When the menu being opened is already active, this skips CloseMenu, so no close event
		// fires and the cursor is not locked in between.
		if (ActiveMenu != MenuType.None && ActiveMenu != menuType)
		{
			CloseMenu(ActiveMenu);
		}
		OpenMenu(menuType, playSound);
		return true;
	}

	public void CloseMenu(MenuType menuType)
	{
		GameMenu menu = GetMenu(menuType);
		if (menu != null)
		{
			menu.SetOpen(false);
		}
		// Closing a menu that is not the active one only hides it; ActiveMenu, the cursor and the
		// close event are left as they are.
		if (ActiveMenu != menuType)
		{
			return;
		}
		ActiveMenu = MenuType.None;
		Helper.SetCursorVisibleAndLockState(false, CursorLockMode.Locked);
		MenuCloseEvent?.Invoke(menuType);
	}

	public void CloseAllMenus()
	{
		// The close event fires once, for the menu that was active, even though every menu is
		// hidden. The cursor is not changed here.
		MenuType closedMenu = ActiveMenu;
		foreach (GameMenu menu in menus)
		{
			menu.SetOpen(false);
		}
		ActiveMenu = MenuType.None;
		if (closedMenu != MenuType.None)
		{
			MenuCloseEvent?.Invoke(closedMenu);
		}
	}
	#endregion

	#region HUD
	public void SetUIState(bool visible)
	{
		hudParent.SetActiveSafe(visible);
	}

	public void SetFatigueSlider(float normalizedValue)
	{
		if (fatigueSlider != null)
		{
			fatigueSlider.SetValue(normalizedValue);
		}
	}

	public void SetLoadCircle(bool _active)
	{
		if (loadCircle == null)
		{
			return;
		}
		loadCircle.gameObject.SetActiveSafe(_active);
		if (!_active)
		{
			// The fill is zeroed so the next time the circle is shown it starts empty.
			loadCircle.fillAmount = 0f;
		}
	}

	public void SetLoadCircle(float normalizedValue)
	{
		if (loadCircle == null)
		{
			return;
		}
		// For example, 0 hides the circle, and 1.4 shows it full because the fill is clamped to 1.
		loadCircle.gameObject.SetActiveSafe(normalizedValue > 0f);
		loadCircle.fillAmount = Mathf.Clamp01(normalizedValue);
	}

	public void SetAimSprite(AimSprite aimSprite)
	{
		// The enum value is used as the array index; values past the end of the array are ignored.
		if (aimImage != null && (int)aimSprite < aimSprites.Length)
		{
			aimImage.sprite = aimSprites[(int)aimSprite];
		}
	}

	public void SetLoadCircleAnimationPulse()
	{
		SetPulse(loadCircleAnimator, true);
	}

	public void SetAimCircleAnimationPulse()
	{
		SetPulse(aimCircleAnimator, true);
	}

	public void ResetLoadAndAimCircleAnimationPulse()
	{
		SetPulse(loadCircleAnimator, false);
		SetPulse(aimCircleAnimator, false);
	}

	private void SetPulse(Animator animator, bool pulse)
	{
		if (animator != null)
		{
			animator.SetBool("Pulse", pulse);
		}
	}

	/// <summary>
	/// Shows the saving icon for the given number of seconds.
	/// </summary>
	public void SaveGameIcon(float duration)
	{
		if (saveGameIcon == null)
		{
			return;
		}
		// A new call restarts the timer. For example, calling with 3 seconds and again 2 seconds
		// later keeps the icon up until 5 seconds in.
		if (saveGameIconCoroutine != null)
		{
			StopCoroutine(saveGameIconCoroutine);
		}
		saveGameIconCoroutine = StartCoroutine(ShowSaveGameIcon(duration));
	}

	private IEnumerator ShowSaveGameIcon(float duration)
	{
		saveGameIcon.SetActiveSafe(true);
		// Realtime, so the icon still hides while Time.timeScale is 0.
		yield return new WaitForSecondsRealtime(duration);
		saveGameIcon.SetActiveSafe(false);
		// Null marks that no icon coroutine is running.
		saveGameIconCoroutine = null;
	}
	#endregion
}
