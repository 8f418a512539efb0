/*
 * Holds a frame id, its button and a click callback taking an int.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DeckFrameSelectButton : MonoBehaviour {
    public Button button;

    public Action<int> onButtonClickCallback;

    public int frameId;
}
