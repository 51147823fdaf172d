// Stands in for UnityEngine.UI.ScrollRect: keeps its content and viewport and a scroll position, and
// fires onValueChanged when the position is set.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		[SerializeField] private RectTransform m_Content;

		[SerializeField] private RectTransform m_Viewport;

		[SerializeField] private bool m_Horizontal = true;

		[SerializeField] private bool m_Vertical = true;

		[SerializeField] private Scrollbar m_VerticalScrollbar;

		[SerializeField] private Scrollbar m_HorizontalScrollbar;

		[SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		private Vector2 m_NormalizedPosition;

		private Vector2 m_Velocity;

		public RectTransform content
		{
			get { return m_Content; }
			set { m_Content = value; }
		}

		public RectTransform viewport
		{
			get { return m_Viewport; }
			set { m_Viewport = value; }
		}

		public bool horizontal
		{
			get { return m_Horizontal; }
			set { m_Horizontal = value; }
		}

		public bool vertical
		{
			get { return m_Vertical; }
			set { m_Vertical = value; }
		}

		public Scrollbar verticalScrollbar
		{
			get { return m_VerticalScrollbar; }
			set { m_VerticalScrollbar = value; }
		}

		public Scrollbar horizontalScrollbar
		{
			get { return m_HorizontalScrollbar; }
			set { m_HorizontalScrollbar = value; }
		}

		public ScrollRectEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public Vector2 velocity
		{
			get { return m_Velocity; }
			set { m_Velocity = value; }
		}

		public Vector2 normalizedPosition
		{
			get { return m_NormalizedPosition; }
			set
			{
				// Only stored, and content never moves; Unity derives the position from content
				// and viewport and moves content to match.
				m_NormalizedPosition = value;
				if (m_HorizontalScrollbar != null)
				{
					m_HorizontalScrollbar.SetValueWithoutNotify(value.x);
				}
				if (m_VerticalScrollbar != null)
				{
					m_VerticalScrollbar.SetValueWithoutNotify(value.y);
				}
				// Fires on every set, changed or not; Unity invokes it in LateUpdate once content
				// has moved.
				m_OnValueChanged.Invoke(m_NormalizedPosition);
			}
		}

		public float horizontalNormalizedPosition
		{
			get { return m_NormalizedPosition.x; }
			set { normalizedPosition = new Vector2(value, m_NormalizedPosition.y); }
		}

		public float verticalNormalizedPosition
		{
			get { return m_NormalizedPosition.y; }
			set { normalizedPosition = new Vector2(m_NormalizedPosition.x, value); }
		}
	}
}
