// Stand-in for Unity's UnityEngine.RectTransformUtility (engine absent). The UI here is a screen-space
// canvas the size of the screen (the root object) with its origin in the middle, one UI unit per screen
// pixel, so a screen point's local point is its offset from the rectangle's place on that canvas.
namespace UnityEngine
{
	public sealed class RectTransformUtility
	{
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = new Vector2(screenPoint.x - Screen.width / 2f, screenPoint.y - Screen.height / 2f);
			for (Transform t = rect; t != null && t.parent != null; t = t.parent)
				localPoint -= (Vector2)t.localPosition;
			return true;
		}
	}
}
