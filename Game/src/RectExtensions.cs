using UnityEngine;

public static class RectExtensions
{
    /// <summary>
    /// Scales the size; the point at pivot (0 to 1 across the rect) stays where it was.
    /// </summary>
    public static Rect Scale(this Rect rect, float scaleX, float scaleY, Vector2 pivot)
    {
        float width = rect.width * scaleX;
        float height = rect.height * scaleY;
        return new Rect(rect.x + (rect.width - width) * pivot.x, rect.y + (rect.height - height) * pivot.y, width, height);
    }

    /// <summary>
    /// Moves the rect so that its point at pivot (0 to 1 across the rect) lies on position.
    /// </summary>
    public static Rect RePositionOnPivot(this Rect rect, Vector2 position, Vector2 pivot)
    {
        return new Rect(position.x - rect.width * pivot.x, position.y - rect.height * pivot.y, rect.width, rect.height);
    }
}
