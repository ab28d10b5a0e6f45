using System;
using UnityEngine;

/// <summary>
/// Gathers requests to unload unused assets and runs one unload once the wait of the latest request
/// has passed, so a burst of requests costs a single unload.
/// </summary>
public class ResourcesUnloaderManager : Manager<ResourcesUnloaderManager>
{
    public float defaultDelay = 1f;

    private bool pending;
    private bool collectGarbage;
    private float unloadTime;

    public int UnloadsDone { get; private set; }

    public void RequestUnloadUnusedAssets()
    {
        RequestUnloadUnusedAssets(true, defaultDelay);
    }

    public void RequestUnloadUnusedAssets(bool collectGarbage, float delay)
    {
        this.collectGarbage |= collectGarbage;
        float time = Time.realtimeSinceStartup + Mathf.Max(delay, 0f);
        unloadTime = pending ? Mathf.Max(unloadTime, time) : time;
        pending = true;
        if (delay <= 0f)
        {
            Unload();
        }
    }

    private void Update()
    {
        if (pending && Time.realtimeSinceStartup >= unloadTime)
        {
            Unload();
        }
    }

    private void Unload()
    {
        pending = false;
        Resources.UnloadUnusedAssets();
        if (collectGarbage)
        {
            GC.Collect();
        }
        collectGarbage = false;
        UnloadsDone++;
    }
}
