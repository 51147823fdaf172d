// Stands in for UnityEngine.EventSystems.EventSystem: holds the current event system and the selected
// object; there is no pointer, so nothing is ever under it.
namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		private static EventSystem s_Current;

		private GameObject m_CurrentSelected;

		public static EventSystem current
		{
			get { return s_Current; }
			set { s_Current = value; }
		}

		public GameObject currentSelectedGameObject => m_CurrentSelected;

		public bool alreadySelecting { get; private set; }

		public void SetSelectedGameObject(GameObject selected)
		{
			SetSelectedGameObject(selected, null);
		}

		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
		{
			if (alreadySelecting || selected == m_CurrentSelected)
			{
				return;
			}
			alreadySelecting = true;
			GameObject previous = m_CurrentSelected;
			m_CurrentSelected = selected;
			BaseEventData data = pointer ?? new BaseEventData(this);
			if (previous != null)
			{
				foreach (IDeselectHandler handler in previous.GetComponents<IDeselectHandler>())
				{
					handler.OnDeselect(data);
				}
			}
			if (selected != null)
			{
				foreach (ISelectHandler handler in selected.GetComponents<ISelectHandler>())
				{
					handler.OnSelect(data);
				}
			}
			alreadySelecting = false;
		}

		public bool IsPointerOverGameObject()
		{
			// Always false, since nothing tracks a pointer here; Unity reports whether the pointer
			// is over a UI object.
			return false;
		}

		public bool IsPointerOverGameObject(int pointerId)
		{
			return false;
		}

		protected virtual void OnEnable()
		{
			if (s_Current == null)
			{
				s_Current = this;
			}
		}

		protected virtual void OnDisable()
		{
			if (s_Current == this)
			{
				s_Current = null;
			}
		}
	}
}
