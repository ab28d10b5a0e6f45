/*
 * Stacks areas vertically in configuration order, records each one's top offset and height, and
 * sizes the content to the total. Scrolling moves the content's anchored y and tells every area
 * the old and new positions. AnimateTo tweens that value in Update using unscaled time. Update
 * also drives a build sequence: each frame it advances one phase of the first area not yet
 * instantiated or shown, so areas instantiate and show strictly one after another. Configure must
 * run before the rest, and DeleteAll resets everything.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Vertical scroller of heterogeneous sections: each configured area is created from its prefab
/// and stacked below the previous one, then built and shown phase by phase over the frames.
/// </summary>
public class UIRoyaleScroller : MonoBehaviour
{
    /// <summary>
    /// Input for one area: its lookup name, the prefab to clone, opaque data handed to the area,
    /// and the gap left below it.
    /// </summary>
    public class ScrollableAreaConfiguration
    {
        public string name;

        public UIScrollableArea prefab;

        public object data;

        public float spacing;
    }

    /// <summary>
    /// Layout and progress for one area. Each phase counter is passed to the area and incremented
    /// until the area reports completion.
    /// </summary>
    private class AreaState
    {
        public UIScrollableArea area;

        public float top;

        public float height;

        public int instantiatePhase;

        public bool instantiated;

        public int showPhase;

        public bool shown;
    }

    public RectTransform content;

    private readonly List<AreaState> areas = new List<AreaState>();

    private float scrollPosition;

    private float animFrom;

    private float animTo;

    private float animDuration;

    /// <summary>
    /// Any value below zero means no animation is running.
    /// </summary>
    private float animTime = -1f;

    public float ScrollPosition
    {
        get { return scrollPosition; }
    }

    public int AreaCount
    {
        get { return areas.Count; }
    }

    /// <summary>
    /// Also true for an empty scroller, since no area is left unshown.
    /// </summary>
    public bool IsBuilt
    {
        get
        {
            foreach (AreaState state in areas)
            {
                if (!state.shown)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public UIScrollableArea GetArea(string areaName)
    {
        AreaState state = FindState(areaName);
        return state != null ? state.area : null;
    }

    public void Configure(List<ScrollableAreaConfiguration> items, string areaToBeShownAtStartup)
    {
        // Old areas are hidden and destroyed first, so the new configuration starts from an empty
        // list.
        DeleteAll();
        Transform parent = content != null ? (Transform)content : transform;
        float top = 0f;
        foreach (ScrollableAreaConfiguration item in items)
        {
            if (item.prefab == null)
            {
                // Entries without a prefab are skipped and take no space.
                continue;
            }
            UIScrollableArea area = Object.Instantiate(item.prefab, parent, false);
            area.AreaName = item.name;
            area.gameObject.SetActive(true);
            area.OnCreate(item.data, this);
            RectTransform rect = area.GetComponent<RectTransform>();
            // The height comes from sizeDelta.y. An area without a RectTransform counts as zero
            // height, so the next one stacks at the same top plus spacing.
            float height = rect != null ? rect.sizeDelta.y : 0f;
            if (rect != null)
            {
                rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, -top);
            }
            areas.Add(new AreaState { area = area, top = top, height = height });
            // Example: heights 300 and 200 with spacing 20 give tops 0 and 320 and a content
            // height of 540, because spacing is added after the last area too.
            top += height + item.spacing;
        }
        if (content != null)
        {
            content.sizeDelta = new Vector2(content.sizeDelta.x, top);
        }
        scrollPosition = 0f;
        animTime = -1f;
        if (!string.IsNullOrEmpty(areaToBeShownAtStartup))
        {
            // The startup area is reached with a jump, not an animation.
            SetScroll(GetAreaScrollPosition(areaToBeShownAtStartup));
        }
    }

    public void RefreshData(List<ScrollableAreaConfiguration> items)
    {
        foreach (ScrollableAreaConfiguration item in items)
        {
            AreaState state = FindState(item.name);
            if (state != null)
            {
                // Only areas that already exist receive new data. Unknown names are ignored, and
                // no area is created or removed.
                state.area.OnRefreshData(item.data);
            }
        }
    }

    public void DeleteAll()
    {
        foreach (AreaState state in areas)
        {
            if (state.area != null)
            {
                state.area.OnHide();
                Object.Destroy(state.area.gameObject);
            }
        }
        areas.Clear();
        scrollPosition = 0f;
        animTime = -1f;
    }

    public void AnimateTo(string areaName, float duration)
    {
        // An unknown name leaves the scroll position and any running tween untouched.
        if (FindState(areaName) == null)
        {
            return;
        }
        float target = GetAreaScrollPosition(areaName);
        // A duration of zero or less jumps at once.
        if (duration <= 0f)
        {
            SetScroll(target);
            return;
        }
        animFrom = scrollPosition;
        animTo = target;
        animDuration = duration;
        animTime = 0f;
    }

    public void ResetScroll()
    {
        ScrollTo(0f);
    }

    public void ScrollTo(float position)
    {
        animTime = -1f;
        SetScroll(position);
    }

    private float GetAreaScrollPosition(string areaName)
    {
        AreaState state = FindState(areaName);
        if (state == null)
        {
            return scrollPosition;
        }
        // Example: top 320, height 200 and ScrollAnchor 0.5 give 320 + 100 - 100 = 320; an anchor
        // of 1 gives 220. The result is clamped at zero.
        return Mathf.Max(0f, state.top + state.height * (1f - state.area.ScrollAnchor) - state.height * 0.5f);
    }

    /// <summary>
    /// Returns the first match, so with duplicate names the earlier area wins.
    /// </summary>
    private AreaState FindState(string areaName)
    {
        foreach (AreaState state in areas)
        {
            if (state.area != null && state.area.AreaName == areaName)
            {
                return state;
            }
        }
        return null;
    }

    private void SetScroll(float position)
    {
        float from = scrollPosition;
        scrollPosition = position;
        if (content != null)
        {
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, position);
        }
        // Areas are notified only when the position actually changes.
        if (from != position)
        {
            foreach (AreaState state in areas)
            {
                state.area.OnScroll(from, position);
            }
        }
    }

    private void Update()
    {
        foreach (AreaState state in areas)
        {
            if (!state.instantiated)
            {
                // The break limits work to one phase per frame across all areas. A later area
                // waits until every earlier one is fully shown.
                state.instantiated = state.area.OnInstantiate(state.instantiatePhase++);
                break;
            }
            if (!state.shown)
            {
                state.shown = state.area.OnShow(state.showPhase++);
                break;
            }
        }

        if (animTime >= 0f)
        {
            // Unscaled time keeps the tween running when the time scale is zero.
            animTime += Time.unscaledDeltaTime;
            // Clamp01 stops the tween at its target when a frame step passes the duration.
            // AnimateTo only starts a tween with a positive duration, so the division is safe.
            float t = Mathf.Clamp01(animTime / animDuration);
            SetScroll(Mathf.Lerp(animFrom, animTo, t));
            if (t >= 1f)
            {
                animTime = -1f;
            }
        }
    }
}
