// Stand-in for Unity's UnityEngine.RectTransform (engine absent): every object's transform here, with a size.
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
	}
}
