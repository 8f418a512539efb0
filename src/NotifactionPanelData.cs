/*
 * Holds a notification panel's title, body text and callback.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class NotifactionPanelData
{
    public string title;
    public string body;
    public System.Action callback;
    public NotifactionPanelData() { }
}
