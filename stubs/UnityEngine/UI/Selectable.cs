// Stands in for UnityEngine.UI.Selectable and ColorBlock: keeps interactable, the target graphic and the
// colours; Select hands the object to the current EventSystem.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor;
		public Color highlightedColor;
		public Color pressedColor;
		public Color selectedColor;
		public Color disabledColor;
		public float colorMultiplier;
		public float fadeDuration;

		public static ColorBlock defaultColorBlock
		{
			get
			{
				ColorBlock block = new ColorBlock();
				block.normalColor = new Color(1f, 1f, 1f, 1f);
				block.highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f);
				block.pressedColor = new Color(0.7843137f, 0.7843137f, 0.7843137f, 1f);
				block.selectedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f);
				block.disabledColor = new Color(0.7843137f, 0.7843137f, 0.7843137f, 0.5019608f);
				block.colorMultiplier = 1f;
				block.fadeDuration = 0.1f;
				return block;
			}
		}
	}

	public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler
	{
		[SerializeField] private bool m_Interactable = true;

		[SerializeField] private Graphic m_TargetGraphic;

		[SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;

		public bool interactable
		{
			get { return m_Interactable; }
			// Switching it off keeps any selection; Unity deselects this object in the current
			// EventSystem.
			set { m_Interactable = value; }
		}

		public Graphic targetGraphic
		{
			get { return m_TargetGraphic; }
			set { m_TargetGraphic = value; }
		}

		public Image image
		{
			get { return m_TargetGraphic as Image; }
			set { m_TargetGraphic = value; }
		}

		public ColorBlock colors
		{
			get { return m_Colors; }
			set { m_Colors = value; }
		}

		public virtual bool IsInteractable()
		{
			// Only this flag counts here; Unity also returns false under a CanvasGroup whose
			// interactable is off.
			return m_Interactable;
		}

		public virtual void Select()
		{
			if (EventSystem.current == null || EventSystem.current.alreadySelecting)
			{
				return;
			}
			EventSystem.current.SetSelectedGameObject(gameObject);
		}

		public virtual void OnSelect(BaseEventData eventData)
		{
		}

		public virtual void OnDeselect(BaseEventData eventData)
		{
		}
	}
}
