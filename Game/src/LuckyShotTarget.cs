/*
 * Initialize copies the ring data and hides the hole. SetHole, TriggerEffect and ShowNotice then
 * record the latest hole, effect index and notice in read-only properties. The first two also move
 * the hole transform and particle system when these are assigned. MarkAsCollected flags a ring
 * both in the caller's list and in the circles held here.
 */
using System.Collections.Generic;
using UnityEngine;

// The lucky shot's round board: rings of prizes (ring 0 in the centre), the hole a ball leaves,
// and the effects of a prize won.
public class LuckyShotTarget : MonoBehaviour
{
    /// <summary>
    /// Ring colours by index. Indexes past the end reuse the last colour.
    /// </summary>
    public Color[] ringColors = { new Color(1f, 0.84f, 0f), new Color(0.9f, 0.2f, 0.2f), new Color(0.2f, 0.5f, 0.9f), new Color(0.3f, 0.8f, 0.3f) };
    public Transform hole;
    public ParticleSystem hitEffect;

    /// <summary>
    /// A copy of the list given to Initialize. The CircleData objects themselves are shared with
    /// the caller.
    /// </summary>
    readonly List<LuckyShotManager.CircleData> circles = new List<LuckyShotManager.CircleData>();

    public Vector3 HolePosition { get; private set; }
    public float HoleSize { get; private set; }
    public string LastNotice { get; private set; }
    public int LastEffectIndex { get; private set; } = -1;

    public IList<LuckyShotManager.CircleData> Circles { get { return circles; } }

    public void Initialize(List<LuckyShotManager.CircleData> radiuses)
    {
        circles.Clear();
        if (radiuses != null)
            circles.AddRange(radiuses);
        // Size 0 hides the hole, placed at the origin.
        SetHole(Vector3.zero, 0f);
    }

    public Color GetColorForIndex(int index)
    {
        if (ringColors == null || ringColors.Length == 0)
            return Color.white;
        // The clamp keeps any index valid: -2 gives the first colour, and 9 with four colours
        // gives the last.
        return ringColors[Mathf.Clamp(index, 0, ringColors.Length - 1)];
    }

    public void SetHole(Vector3 position, float size)
    {
        HolePosition = position;
        HoleSize = size;
        if (hole != null)
        {
            // The hole is visible only for a positive size and is scaled uniformly by it.
            hole.gameObject.SetActive(size > 0f);
            hole.position = position;
            hole.localScale = Vector3.one * size;
        }
    }

    public void TriggerEffect(Vector3 position, int index)
    {
        LastEffectIndex = index;
        if (hitEffect != null)
        {
            hitEffect.transform.position = position;
            hitEffect.Play();
        }
    }

    public void ShowNotice(string text, int index, Vector3 position, Transform cameraTransform)
    {
        LastNotice = text;
    }

    public void MarkAsCollected(int index, List<LuckyShotManager.CircleData> radiuses)
    {
        // The caller's list is indexed by position, while the stored circles are matched by their
        // index field. Both are flagged even if positions and index fields differ.
        if (radiuses != null && index >= 0 && index < radiuses.Count)
            radiuses[index].collected = true;
        foreach (LuckyShotManager.CircleData circle in circles)
        {
            if (circle.index == index)
                circle.collected = true;
        }
    }
}
