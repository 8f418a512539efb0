// Stand-in for Unity's UnityEngine.EventSystems (engine absent): the UI base behaviour and the pointer
// handler interfaces. There is no event system here; the host calls the handlers itself.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		/// <summary>Enabled and in an active hierarchy, as in Unity.</summary>
		public virtual bool IsActive()
		{
			return enabled && gameObject != null && gameObject.activeInHierarchy;
		}
	}

	public class PointerEventData { }

	public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }

	public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }

	public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
}
