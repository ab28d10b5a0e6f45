/*
 * While spawning, Update makes a copy of imagePrefab under this object every spawnInterval seconds
 * of unscaled time. Each copy gets a random noise vector and flies in world space from startPos to
 * endPos over flightTime. Its position is the straight line plus noise · sin(πt), so the bend is
 * zero at both ends and largest halfway. Copies are destroyed when they land. StopSpawn lets
 * copies already in flight finish, while ResetAll destroys them at once.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns copies of an image that fly from startPos to endPos, each bent by a random noise
/// offset, until StopSpawn.
/// </summary>
public class UIFloatingImageController : MonoBehaviour
{
    public GameObject imagePrefab;

    public Vector3 startPos;

    public Vector3 endPos;

    public Vector3 noiseVectorMin;

    public Vector3 noiseVectorMax;

    public float spawnInterval = 0.1f;

    public float flightTime = 0.6f;

    private class Flying
    {
        public GameObject go;

        public Vector3 noise;

        public float t;
    }

    private readonly List<Flying> flying = new List<Flying>();

    private bool spawning;

    private float spawnTimer;

    public bool IsSpawning
    {
        get { return spawning; }
    }

    public int FlyingCount
    {
        get { return flying.Count; }
    }

    public void StartSpawn()
    {
        spawning = true;
        // A zeroed timer makes the first copy appear on the next Update.
        spawnTimer = 0f;
    }

    public void StopSpawn()
    {
        spawning = false;
    }

    public void ResetAll()
    {
        spawning = false;
        foreach (Flying f in flying)
        {
            Destroy(f.go);
        }
        flying.Clear();
    }

    private void Update()
    {
        float dt = Time.unscaledDeltaTime;
        if (spawning && imagePrefab != null)
        {
            spawnTimer -= dt;
            if (spawnTimer <= 0f)
            {
                // The timer is reset to the full interval, dropping any overshoot. An interval of
                // zero or less gives one copy per frame.
                spawnTimer = spawnInterval;
                GameObject go = Instantiate(imagePrefab, transform);
                go.SetActive(true);
                go.transform.position = startPos;
                // Each axis is drawn on its own between the matching min and max components.
                Vector3 noise = new Vector3(Random.Range(noiseVectorMin.x, noiseVectorMax.x), Random.Range(noiseVectorMin.y, noiseVectorMax.y), Random.Range(noiseVectorMin.z, noiseVectorMax.z));
                flying.Add(new Flying { go = go, noise = noise });
            }
        }
        // The list is walked backwards so that RemoveAt does not skip the entry after a removed
        // one.
        for (int i = flying.Count - 1; i >= 0; i--)
        {
            Flying f = flying[i];
            // With a flightTime of 0.6 at 60 frames per second, a flight takes about 36 frames. A
            // flightTime of zero or less lands in one frame.
            f.t += flightTime > 0f ? dt / flightTime : 1f;
            float t = Mathf.Clamp01(f.t);
            // At t = 0.5, sin(π/2) = 1, so the copy is offset by its full noise vector from the
            // midpoint of the line.
            f.go.transform.position = Vector3.Lerp(startPos, endPos, t) + f.noise * Mathf.Sin(t * Mathf.PI);
            if (t >= 1f)
            {
                Destroy(f.go);
                flying.RemoveAt(i);
            }
        }
    }
}
