/*
 * A tab header button that recolours itself on hover and asks its parent TabGroup to open its tab
 * on click. Start attaches an EventTrigger with enter, exit and click entries at runtime.
 * Selection goes through TabGroup.SelectedTabButton, whose setter opens the tab and calls
 * OnPointerEnter on the chosen button, so the selected button stays highlighted. OnPointerExit
 * reverts colours only for buttons that are not selected, unless forced.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TabButton : MonoBehaviour
{
	public int tabIndex;

	[Header("Button settings")]
	public Button button;

	[SerializeField]
	private Image highlight;

	[SerializeField]
	private Image[] extraImages;

	[Header("Text settings")]
	[SerializeField]
	public Text text;

	[SerializeField]
	private Color buttonHighlightColor = Color.white;

	[SerializeField]
	private Color buttonNormalColor = Color.white;

	[SerializeField]
	private Color textHighlightColor = Color.white;

	[SerializeField]
	private Color textNormalColor = Color.white;

	[Header("Tab to enable")]
	[SerializeField]
	protected GameObject tab;

	protected TabGroup tabGroup;

	private bool isInteractable = true;

	public GameObject Tab => tab;

	public bool IsInteractable => isInteractable;

	private void Start()
	{
		tabGroup = GetComponentInParent<TabGroup>();
		EventTrigger eventTrigger = base.gameObject.AddComponent<EventTrigger>();
		EventTrigger.Entry entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerEnter;
		entry.callback.AddListener(delegate
		{
			OnPointerEnter();
		});
		eventTrigger.triggers.Add(entry);
		entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerExit;
		entry.callback.AddListener(delegate
		{
			OnPointerExit();
		});
		eventTrigger.triggers.Add(entry);
		entry = new EventTrigger.Entry();
		entry.eventID = EventTriggerType.PointerClick;
		entry.callback.AddListener(delegate
		{
			OnPointerClick();
		});
		eventTrigger.triggers.Add(entry);
	}

	public virtual void OnPointerClick()
	{
		if (tabGroup == null)
		{
			tabGroup = GetComponentInParent<TabGroup>();
		}
		// When switching, the previous button is force-exited first. This clears its highlight
		// even though it is still the selected button at that moment.
		if (tabGroup.SelectedTabButton == null)
		{
			tabGroup.SelectedTabButton = this;
		}
		else if (tabGroup.SelectedTabButton != this)
		{
			tabGroup.SelectedTabButton.OnPointerExit(forceExit: true);
			tabGroup.SelectedTabButton = this;
		}
	}

	public virtual void OnPointerEnter()
	{
		if (tabGroup == null)
		{
			tabGroup = GetComponentInParent<TabGroup>();
		}
		if (button.interactable)
		{
			button.targetGraphic.color = buttonHighlightColor;
			if (text != null)
			{
				text.color = textHighlightColor;
			}
			// Extra images take the text highlight colour, not the button colour.
			SetColorToImages(extraImages, textHighlightColor);
			if (highlight != null)
			{
				highlight.gameObject.SetActiveSafe(value: true);
			}
		}
	}

	/// <summary>
	/// Relies on tabGroup having already been set by Start, OnPointerEnter or OnPointerClick.
	/// </summary>
	public virtual void OnPointerExit(bool forceExit = false)
	{
		if (forceExit || tabGroup.SelectedTabButton != this)
		{
			button.targetGraphic.color = buttonNormalColor;
			if (text != null)
			{
				text.color = textNormalColor;
			}
			SetColorToImages(extraImages, textNormalColor);
			if (highlight != null)
			{
				highlight.gameObject.SetActiveSafe(value: false);
			}
		}
	}

	/// <summary>
	/// Only records the flag; subclasses add the visual changes. It does not change
	/// button.interactable.
	/// </summary>
	public virtual void SetInteractability(bool interactable)
	{
		isInteractable = interactable;
	}

	private void SetColorToImages(Image[] images, Color color)
	{
		if (images == null || images.Length == 0)
		{
			return;
		}
		for (int i = 0; i < images.Length; i++)
		{
			Image image = images[i];
			if (!(image == null))
			{
				image.color = color;
			}
		}
	}
}
