// Stands in for UnityEngine.UI.LayoutRebuilder and the layout groups: layout is not computed, so a
// rebuild does nothing; the groups keep their settings.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public static class LayoutRebuilder
	{
		/// <summary>
		/// Empty here; in Unity it recomputes at once the sizes and positions of every layout group
		/// and element under layoutRoot.
		/// </summary>
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
		}
	}

	public abstract class LayoutGroup : UIBehaviour
	{
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		[SerializeField] protected float m_Spacing;

		[SerializeField] protected bool m_ChildForceExpandWidth = true;

		[SerializeField] protected bool m_ChildForceExpandHeight = true;

		[SerializeField] protected bool m_ChildControlWidth = true;

		[SerializeField] protected bool m_ChildControlHeight = true;

		public float spacing
		{
			get { return m_Spacing; }
			set { m_Spacing = value; }
		}

		public bool childForceExpandWidth
		{
			get { return m_ChildForceExpandWidth; }
			set { m_ChildForceExpandWidth = value; }
		}

		public bool childForceExpandHeight
		{
			get { return m_ChildForceExpandHeight; }
			set { m_ChildForceExpandHeight = value; }
		}

		public bool childControlWidth
		{
			get { return m_ChildControlWidth; }
			set { m_ChildControlWidth = value; }
		}

		public bool childControlHeight
		{
			get { return m_ChildControlHeight; }
			set { m_ChildControlHeight = value; }
		}
	}

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}

	public class GridLayoutGroup : LayoutGroup
	{
		[SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);

		[SerializeField] protected Vector2 m_Spacing = Vector2.zero;

		public Vector2 cellSize
		{
			get { return m_CellSize; }
			set { m_CellSize = value; }
		}

		public Vector2 spacing
		{
			get { return m_Spacing; }
			set { m_Spacing = value; }
		}
	}
}
