// Stand-in for Unity's UnityEngine.UI layout pieces (engine absent): ScrollRect,
// GridLayoutGroup and LayoutElement hold the settings the game writes; no layout is computed.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		public bool vertical { get; set; } = true;

		/// <summary>0 is the bottom, 1 the top, as in Unity.</summary>
		public float verticalNormalizedPosition
		{
			get { return m_VerticalPosition; }
			set { m_VerticalPosition = Mathf.Clamp01(value); }
		}
		float m_VerticalPosition = 1f;
	}

	public class GridLayoutGroup : UIBehaviour
	{
		public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
	}

	public class LayoutElement : UIBehaviour
	{
		public float minWidth { get; set; } = -1f;
		public float minHeight { get; set; } = -1f;
	}
}
