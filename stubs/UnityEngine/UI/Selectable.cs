// Stand-in for Unity's UnityEngine.UI selectables (engine absent): Selectable, Button, Slider and
// InputField as data holders. A click (the host's `click`) is onClick.Invoke(): the listeners run in the
// order they were added.
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;

		/// <summary>The button's graphic: the Image on the same object.</summary>
		public Image image
		{
			get { if (m_Image == null) m_Image = GetComponent<Image>(); return m_Image; }
			set { m_Image = value; }
		}
		Image m_Image;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Slider : Selectable
	{
		/// <summary>Kept between 0 and 1 (the default range), as in Unity.</summary>
		public virtual float value
		{
			get { return m_Value; }
			set { m_Value = Mathf.Clamp01(value); }
		}
		float m_Value;
	}

	public class InputField : Selectable
	{
		public string text { get; set; } = "";
	}
}
