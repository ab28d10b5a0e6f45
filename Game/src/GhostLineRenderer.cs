using System.Collections.Generic;
using UnityEngine;

// Draws the path of the last shot as a faint line: the ball's positions are recorded while it
// flies, SetCachedData keeps them as the ghost, Show and Hide toggle it.
public class GhostLineRenderer : MonoBehaviour
{
    public Transform ball;
    public LineRenderer line;
    public float sampleDistance = 0.25f;

    readonly List<Vector3> recording = new List<Vector3>();
    readonly List<Vector3> cached = new List<Vector3>();

    public bool Visible { get; private set; }
    public IList<Vector3> CachedPoints { get { return cached; } }

    void LateUpdate()
    {
        if (ball == null || !ball.gameObject.activeInHierarchy)
            return;
        Vector3 p = ball.position;
        if (recording.Count == 0 || (recording[recording.Count - 1] - p).sqrMagnitude >= sampleDistance * sampleDistance)
            recording.Add(p);
    }

    public void SetCachedData()
    {
        cached.Clear();
        cached.AddRange(recording);
        recording.Clear();
        Apply();
    }

    public void Show()
    {
        Visible = cached.Count > 1;
        Apply();
    }

    public void Hide()
    {
        Visible = false;
        recording.Clear();
        Apply();
    }

    public void ClearAndHide()
    {
        cached.Clear();
        Hide();
    }

    void Apply()
    {
        if (line == null)
            return;
        line.enabled = Visible;
        line.positionCount = Visible ? cached.Count : 0;
        if (Visible)
        {
            for (int i = 0; i < cached.Count; ++i)
                line.SetPosition(i, cached[i]);
        }
    }
}
