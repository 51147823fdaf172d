// Stands in for UnityEngine.UI.InputField: keeps its text (cut to characterLimit) and focus;
// onValueChanged fires when the text changes, onEndEdit when a focused field is deactivated.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class InputField : Selectable, ISubmitHandler
	{
		public enum ContentType
		{
			Standard = 0,
			Autocorrected = 1,
			IntegerNumber = 2,
			DecimalNumber = 3,
			Alphanumeric = 4,
			Name = 5,
			EmailAddress = 6,
			Password = 7,
			Pin = 8,
			Custom = 9
		}

		public enum LineType
		{
			SingleLine = 0,
			MultiLineSubmit = 1,
			MultiLineNewline = 2
		}

		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		[Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		[SerializeField] private Text m_TextComponent;

		[SerializeField] private Graphic m_Placeholder;

		[SerializeField] private ContentType m_ContentType;

		[SerializeField] private LineType m_LineType;

		[SerializeField] private int m_CharacterLimit;

		[SerializeField] private bool m_ReadOnly;

		[SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();

		[SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

		[SerializeField] protected string m_Text = string.Empty;

		private bool m_AllowInput;

		public Text textComponent
		{
			get { return m_TextComponent; }
			set { m_TextComponent = value; }
		}

		public Graphic placeholder
		{
			get { return m_Placeholder; }
			set { m_Placeholder = value; }
		}

		public ContentType contentType
		{
			get { return m_ContentType; }
			set { m_ContentType = value; }
		}

		public LineType lineType
		{
			get { return m_LineType; }
			set { m_LineType = value; }
		}

		public bool multiLine => m_LineType != LineType.SingleLine;

		public int characterLimit
		{
			get { return m_CharacterLimit; }
			set
			{
				m_CharacterLimit = Math.Max(0, value);
				SetText(m_Text, true);
			}
		}

		public bool readOnly
		{
			get { return m_ReadOnly; }
			set { m_ReadOnly = value; }
		}

		public SubmitEvent onEndEdit
		{
			get { return m_OnEndEdit; }
			set { m_OnEndEdit = value; }
		}

		public OnChangeEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public string text
		{
			get { return m_Text; }
			set { SetText(value, true); }
		}

		public bool isFocused => m_AllowInput;

		private void SetText(string value, bool sendCallback)
		{
			if (value == null)
			{
				value = string.Empty;
			}
			if (m_LineType == LineType.SingleLine)
			{
				value = value.Replace("\n", "").Replace("\t", "");
			}
			// contentType filters nothing here; Unity also removes characters that do not fit
			// types such as IntegerNumber or Alphanumeric.
			if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit)
			{
				value = value.Substring(0, m_CharacterLimit);
			}
			if (m_Text == value)
			{
				return;
			}
			m_Text = value;
			// The placeholder is never shown or hidden here; Unity enables it only while the text
			// is empty.
			if (m_TextComponent != null)
			{
				m_TextComponent.text = value;
			}
			if (sendCallback)
			{
				m_OnValueChanged.Invoke(m_Text);
			}
		}

		public void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable())
			{
				return;
			}
			// Focus starts at once, with no textComponent needed; Unity needs one with a font and
			// focuses on its next LateUpdate.
			m_AllowInput = true;
		}

		public void DeactivateInputField()
		{
			if (!m_AllowInput)
			{
				return;
			}
			m_AllowInput = false;
			m_OnEndEdit.Invoke(m_Text);
		}

		public override void OnSelect(BaseEventData eventData)
		{
			base.OnSelect(eventData);
			ActivateInputField();
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
			base.OnDeselect(eventData);
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			if (IsActive() && IsInteractable() && !isFocused)
			{
				ActivateInputField();
			}
		}
	}
}
