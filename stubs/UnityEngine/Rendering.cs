// Stand-in for Unity's Renderer, SpriteRenderer, Canvas and AudioSource (engine absent): the values the
// game sets are held for the host to show and the code to read back; sounds are recorded, not played.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public sealed class Canvas : Behaviour
	{
		public int sortingOrder { get; set; }
		public Camera worldCamera { get; set; }
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float pitch { get; set; } = 1f;
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool isPlaying { get; private set; }

		static string Name(AudioClip c) { return c == null ? "(none)" : c.name; }

		public void PlayOneShot(AudioClip clip)
		{
			EngineHost.Record("sound " + Name(clip) + " volume " + volume + " pitch " + pitch);
		}

		public void Play()
		{
			isPlaying = true;
			EngineHost.Record("music " + Name(clip) + (loop ? " (loop)" : "") + " volume " + volume);
		}

		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		public void UnPause() { isPlaying = clip != null; }
	}
}
