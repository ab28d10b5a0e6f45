using UnityEngine;

/// <summary>
/// Shows or hides a canvas group as a whole: alpha, input and raycasts together.
/// </summary>
public static class CanvasGroupExtensions
{
    /// <summary>
    /// With keepAlpha only input and raycasts change and the group keeps its look.
    /// </summary>
    public static void ToggleCanvasGroup(this CanvasGroup group, bool visible, bool keepAlpha = false)
    {
        if (group == null)
        {
            return;
        }
        if (!keepAlpha)
        {
            group.alpha = visible ? 1f : 0f;
        }
        group.interactable = visible;
        group.blocksRaycasts = visible;
    }
}
