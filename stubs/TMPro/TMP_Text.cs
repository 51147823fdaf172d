// Stands in for TMPro (TextMesh Pro): TMP_Text keeps its string, size and colour; TextMeshPro is the
// world-space text and TextMeshProUGUI the canvas text. Nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
	{
		[SerializeField] protected string m_text = string.Empty;

		[SerializeField] protected float m_fontSize = 36f;

		public virtual string text
		{
			get { return m_text; }
			set { m_text = value ?? string.Empty; }
		}

		public float fontSize
		{
			get { return m_fontSize; }
			set { m_fontSize = value; }
		}

		// Lines are as high as the font size; the text is not wrapped.
		public float renderedHeight
		{
			get
			{
				if (string.IsNullOrEmpty(m_text))
				{
					return 0f;
				}
				return m_text.Split('\n').Length * m_fontSize;
			}
		}
	}

	public class TextMeshPro : TMP_Text
	{
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}
}
