// Stand-in for Unity's UnityEngine.UI graphics (engine absent): Graphic, Image, RawImage
// and Text hold what the game sets (text, colour, sprite, fill) for the host to show and the code to read.
// Nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;

		/// <summary>No mesh is built here, so there is nothing to rebuild.</summary>
		public virtual void SetVerticesDirty() { }
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}
		float m_FillAmount = 1f;
	}

	public class RawImage : Graphic
	{
		public Texture texture { get; set; }
	}

	public class Text : Graphic
	{
		public virtual string text { get; set; } = "";
		public Font font { get; set; }
		public int fontSize { get; set; } = 14;
		public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;
	}
}
