/*
 * Computes a centered normalized viewport that keeps the 640x1136 portrait ratio on any screen.
 */
using UnityEngine;

/// <summary>
/// 画面の縦横比を想定サイズ（640x1136）に合わせるカメラ
/// </summary>
public class AspectCamera : MonoBehaviour
{
	// 想定する画面サイズ
	private const float WIDTH = 640f;
	private const float HEIGHT = 1136f;

	/// <summary>
	/// 想定サイズの比率を保つ表示領域（正規化したビューポート）を返す
	/// 画面が横長なら左右に、縦長なら上下に余白を入れる
	/// </summary>
	public Rect GetCameraRect ()
	{
		float targetAspect = WIDTH / HEIGHT;
		float screenAspect = (float)Screen.width / (float)Screen.height;
		float scaleHeight = screenAspect / targetAspect;

		if (scaleHeight < 1f) {
			// 上下に余白
			return new Rect (0f, (1f - scaleHeight) / 2f, 1f, scaleHeight);
		}

		// 左右に余白
		float scaleWidth = 1f / scaleHeight;
		// Example: a 1136x1136 screen gives scaleHeight about 1.775, scaleWidth about 0.563 and x
		// about 0.218.
		return new Rect ((1f - scaleWidth) / 2f, 0f, scaleWidth, 1f);
	}
}
