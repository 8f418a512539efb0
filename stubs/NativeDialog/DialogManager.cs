// Stand-in for the native dialog plug-in's DialogManager: each dialog is recorded (EngineHost.Records)
// with its button labels and answered on the next frame: a submit dialog by its one button, a select
// dialog by its first (decide) button; both answer true.
using System;
using UnityEngine;

public class DialogManager
{
    private static readonly DialogManager instance = new DialogManager();
    public static DialogManager Instance { get { return instance; } }

    private string decide, cancel, close;

    public void SetLabel(string decide, string cancel, string close)
    {
        this.decide = decide;
        this.cancel = cancel;
        this.close = close;
    }

    public void ShowSubmitDialog(string message, Action<bool> callback)
    {
        ShowSubmitDialog(null, message, callback);
    }

    public void ShowSubmitDialog(string title, string message, Action<bool> callback)
    {
        EngineHost.Record("dialog " + (title == null ? "" : title + " ") + message + " [" + close + "]");
        StandInRunner.Later(() => callback(true));
    }

    public void ShowSelectDialog(string message, Action<bool> callback)
    {
        EngineHost.Record("dialog " + message + " [" + decide + "/" + cancel + "] -> " + decide);
        StandInRunner.Later(() => callback(true));
    }
}
