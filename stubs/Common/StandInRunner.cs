// Not a stand-in for outside code: the hidden driver shared by the plug-in stand-ins (DOTween tweens,
// store, ads, dialogs, tweets, push registration). One DontDestroyOnLoad GameObject, made on first use,
// whose Update runs each job once a frame until the job answers true. EngineHost.Reset destroys it,
// and the jobs left from before go with it.
using System;
using System.Collections.Generic;
using UnityEngine;

internal sealed class StandInRunner : MonoBehaviour
{
    private static StandInRunner runner;
    private static readonly List<Func<bool>> jobs = new List<Func<bool>>();

    internal static void Add(Func<bool> job)
    {
        if (runner == null)
        {
            jobs.Clear();
            var go = new GameObject("StandInRunner");
            DontDestroyOnLoad(go);
            runner = go.AddComponent<StandInRunner>();
        }
        jobs.Add(job);
    }

    // Runs the action on the next frame (the answer of an outside service arrives later, never inside the call).
    internal static void Later(Action action)
    {
        Add(() => { action(); return true; });
    }

    private void Update()
    {
        foreach (var job in jobs.ToArray())
        {
            bool done = true;
            try { done = job(); }
            catch (Exception e) { Engine.Fail("a stand-in callback", e); }
            if (done) jobs.Remove(job);
        }
    }
}
