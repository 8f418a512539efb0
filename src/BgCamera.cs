/*
 * Camera component with an empty Awake and a check that is true only for screens of exactly
 * 640x1136, 750x1334 or 1080x1920 pixels.
 */
using UnityEngine;

public class BgCamera : MonoBehaviour
{
	void Awake ()
	{
	}
	
	bool IsMajorIPhoneDevice ()
	{
		if (Screen.width == 640 && Screen.height == 1136) {
			return true;
		} else if (Screen.width == 750 && Screen.height == 1334) {
			return true;
		}
		else if (Screen.width == 1080 && Screen.height == 1920) {
			return true;
		}

		return false;
	}

}
