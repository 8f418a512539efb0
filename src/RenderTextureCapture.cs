using System;
using UnityEngine;

/// <summary>
/// RenderTextureキャプチャ
/// </summary>
public class RenderTextureCapture : MonoBehaviour {

	private float awake_time;
	private bool saved_screen_capture;

	private const float wakeUpTime = 0.2f;

	/// <summary>
	/// this is for saving png file path
	/// </summary>
	public string Filename;

	/// <summary>
	/// captured texture
	/// </summary>
	public Texture Texture;

	/// <summary>
	/// 結果ハンドラ
	/// </summary>
	public Action ResultHandler;

	void Awake ()
	{
		awake_time = Time.time;
		saved_screen_capture = false;
	}

	/// <summary>
	/// Runs after the camera has rendered, so ReadPixels sees this frame; the component then
	/// removes itself, so it captures once.
	/// </summary>
	void OnPostRender () {
		Take ();

		if (ResultHandler != null) {
			ResultHandler ();
		}
		Destroy (this);
	}

	/// <summary>
	/// read the screen pixels into a texture
	/// </summary>
	protected void Take ()
	{
		// Reads the whole screen from the current render target into a new texture each time.
		Texture2D tex = new Texture2D (Screen.width, Screen.height, TextureFormat.ARGB32, false);

		tex.ReadPixels (new Rect (0, 0, Screen.width, Screen.height), 0, 0);
		tex.Apply ();
		Texture = tex;
	}
}
