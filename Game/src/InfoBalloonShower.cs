/*
 * The balloon is created lazily on the first request, from the prefab or built bare when no prefab
 * is set. Every later call reparents, positions, flips, retexts and activates that same instance.
 * So a new request moves the balloon that was shown before rather than adding another.
 */
using UnityEngine;

// Shows info balloons on the UI: one balloon, reused, placed at an anchor.
public class InfoBalloonShower : Manager<InfoBalloonShower>
{
    public InfoBalloonImage balloonPrefab;

    /// <summary>
    /// The one shared instance, null until the first call.
    /// </summary>
    InfoBalloonImage balloon;

    public InfoBalloonImage ShowUiInfoBalloon(string text, RectTransform anchor, Transform parent, Vector2 pivot, Vector2 offset, bool isUpsideDown)
    {
        if (balloon == null)
        {
            if (balloonPrefab != null)
            {
                balloon = Instantiate(balloonPrefab);
            }
            else
            {
                var go = new GameObject("InfoBalloon");
                go.AddComponent<RectTransform>();
                balloon = go.AddComponent<InfoBalloonImage>();
            }
        }

        // Reparents with worldPositionStays false. Without a parent, the balloon goes under this
        // manager.
        balloon.transform.SetParent(parent != null ? parent : transform, false);
        RectTransform rect = balloon.GetComponent<RectTransform>();
        if (rect != null)
        {
            rect.pivot = pivot;
            if (anchor != null)
                rect.position = anchor.position;
            // The offset is added after the anchor's world position is copied, so it shifts the
            // balloon away from the anchor. With no anchor, it adds onto wherever the reused
            // balloon was left.
            rect.anchoredPosition += offset;
            // A negative Y scale mirrors the balloon vertically when isUpsideDown is set.
            rect.localScale = new Vector3(1f, isUpsideDown ? -1f : 1f, 1f);
        }
        balloon.SetText(text);
        balloon.gameObject.SetActive(true);
        return balloon;
    }
}
