// Stand-in for Unity's UnityEngine.Camera and Screen (engine absent): an orthographic 2-D camera on a 640x1136 screen.
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		const float OrthographicSize = 5.68f;

		// The camera tagged MainCamera (else the first enabled one) among active objects.
		public static Camera main
		{
			get
			{
				Camera any = null;
				foreach (var go in Engine.Live())
				{
					if (!go.activeInHierarchy) continue;
					foreach (var c in go.components)
						if (c is Camera cam && cam.enabled)
						{
							if (go.tag == "MainCamera") return cam;
							if (any == null) any = cam;
						}
				}
				return any;
			}
		}

		float UnitsPerPixel { get { return 2f * OrthographicSize / Screen.height; } }
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			var c = transform.position;
			float k = UnitsPerPixel;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * k, c.y + (p.y - Screen.height / 2f) * k, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			var c = transform.position;
			float k = UnitsPerPixel;
			return new Vector3((w.x - c.x) / k + Screen.width / 2f, (w.y - c.y) / k + Screen.height / 2f, w.z - c.z);
		}
	}

	public sealed class Screen
	{
		public static int width { get { return 640; } }
		public static int height { get { return 1136; } }
		public static int sleepTimeout { get; set; }
	}
}
