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

	public class BaseEventData { }

	public class PointerEventData : BaseEventData { }

	public interface IEventSystemHandler { }

	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }

	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
}
