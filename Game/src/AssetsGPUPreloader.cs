/*
 * Renders subscribed objects one at a time through this object's camera into a private 32×32
 * render texture, one render per frame at end of frame. Subscribe collects objects, PreloadObjects
 * starts the pass, and the pass empties the list when it is done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class AssetsGPUPreloader : Manager<AssetsGPUPreloader>
{
    public interface IListener
    {
        void SubscribePreloadObjects();

    }
    private Camera m_pCamera = null;
    private RenderTexture m_pRenderTexture = null;
    private List<GameObject> preloadObjects = new List<GameObject>();
    private Coroutine myCoroutine = null;

    void Awake()
    {
        m_pCamera = GetComponent<Camera>();
        // The camera draws into this texture instead of the screen; 24 is the depth buffer bit
        // count.
        m_pRenderTexture = new RenderTexture(32, 32, 24);
        m_pRenderTexture.Create();
        m_pCamera.targetTexture = m_pRenderTexture;
    }

    /// <summary>
    /// Objects already in the list are skipped, so subscribing an object twice renders it once.
    /// </summary>
    public void Subscribe(params GameObject[] _objects)
    {
        for (int i = 0; i < _objects.Length; i++)
        {
            if (preloadObjects.Contains(_objects[i]))
                continue;
            preloadObjects.Add(_objects[i]);
        }
    }

    /// <summary>
    /// Returns null when nothing is subscribed or a pass is already running. Otherwise callers can
    /// yield on the returned coroutine to wait for the pass to finish.
    /// </summary>
    public Coroutine PreloadObjects()
    {
        if (preloadObjects == null || preloadObjects.Count.Equals(0) || myCoroutine != null)
        { 
            return null; 
        }
        return myCoroutine = StartCoroutine(SnapshotObjectsCO());
    }

    private IEnumerator SnapshotObjectsCO()
    {
        for (int i = 0; i < preloadObjects.Count; i++)
        {
            if (preloadObjects[i] == null)
                continue;

            yield return new WaitForEndOfFrame();

            // Rechecked after the wait, because the object may have been destroyed in between.
            if (preloadObjects[i] != null)
                SnapshotObject(preloadObjects[i]);
        }

        preloadObjects.Clear();
        preloadObjects.TrimExcess();

        yield return new WaitForEndOfFrame();

        // Reset only after a final frame, and only from then on can PreloadObjects start a new
        // pass.
        myCoroutine = null;
    }

    private void SnapshotObject(GameObject _obj)
    {
        Vector3 pos = _obj.transform.position;
        // The camera sits half a unit above the object's pivot, looking down at it.
        pos += new Vector3(0, 0.5f, 0);
        m_pCamera.transform.position = pos;
        m_pCamera.transform.LookAt(_obj.transform.position);

        m_pCamera.Render();
    }
}
