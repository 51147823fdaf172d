// Stands in for UnityEngine.UI.Dropdown: keeps its options and the chosen index (within the options);
// onValueChanged fires when the index changes through value, and the caption shows the chosen option.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			[SerializeField] private string m_Text;

			[SerializeField] private Sprite m_Image;

			public OptionData()
			{
			}

			public OptionData(string text)
			{
				m_Text = text;
			}

			public OptionData(Sprite image)
			{
				m_Image = image;
			}

			public OptionData(string text, Sprite image)
			{
				m_Text = text;
				m_Image = image;
			}

			public string text
			{
				get { return m_Text; }
				set { m_Text = value; }
			}

			public Sprite image
			{
				get { return m_Image; }
				set { m_Image = value; }
			}
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int>
		{
		}

		[SerializeField] private Text m_CaptionText;

		[SerializeField] private Image m_CaptionImage;

		[SerializeField] private int m_Value;

		[SerializeField] private List<OptionData> m_Options = new List<OptionData>();

		[SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

		public Text captionText
		{
			get { return m_CaptionText; }
			set { m_CaptionText = value; RefreshShownValue(); }
		}

		public Image captionImage
		{
			get { return m_CaptionImage; }
			set { m_CaptionImage = value; RefreshShownValue(); }
		}

		public List<OptionData> options
		{
			get { return m_Options; }
			set { m_Options = value; RefreshShownValue(); }
		}

		public DropdownEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public int value
		{
			get { return m_Value; }
			set { Set(value, true); }
		}

		public void SetValueWithoutNotify(int input)
		{
			Set(input, false);
		}

		private void Set(int input, bool sendCallback)
		{
			if (input == m_Value || m_Options.Count == 0)
			{
				return;
			}
			m_Value = Mathf.Clamp(input, 0, m_Options.Count - 1);
			RefreshShownValue();
			if (sendCallback)
			{
				m_OnValueChanged.Invoke(m_Value);
			}
		}

		public void RefreshShownValue()
		{
			// An index outside the options gives an empty caption and no image here; Unity clamps
			// it to the nearest option instead.
			OptionData data = (m_Value >= 0 && m_Value < m_Options.Count) ? m_Options[m_Value] : null;
			if (m_CaptionText != null)
			{
				m_CaptionText.text = (data != null && data.text != null) ? data.text : string.Empty;
			}
			if (m_CaptionImage != null)
			{
				m_CaptionImage.sprite = data != null ? data.image : null;
				m_CaptionImage.enabled = m_CaptionImage.sprite != null;
			}
		}

		public void AddOptions(List<OptionData> options)
		{
			m_Options.AddRange(options);
			RefreshShownValue();
		}

		public void AddOptions(List<string> options)
		{
			foreach (string option in options)
			{
				m_Options.Add(new OptionData(option));
			}
			RefreshShownValue();
		}

		public void AddOptions(List<Sprite> options)
		{
			foreach (Sprite option in options)
			{
				m_Options.Add(new OptionData(option));
			}
			RefreshShownValue();
		}
	}
}
