using UnityEngine;

namespace Soccer.Goalkeeper
{
    public static class GoalkeeperUtils
    {
        // Reads a world point of the goal plane in the keeper's terms: its cell of the goal mouth,
        // its polar coordinates around the keeper's feet (distance, angle in degrees from the
        // keeper's right) and whether it is near a post.
        public static void WorldToGrid(Transform keeper, Vector3 point, bool facingField, out GKCellColumn column, out GKCellRow row, out Vector2 polar, out bool goalpost)
        {
            Vector3 local = keeper.InverseTransformPoint(point);
            float x = facingField ? local.x : -local.x;
            float y = local.y;
            float halfWidth = Soccer.goalWidth * 0.5f;

            if (Mathf.Abs(x) > halfWidth)
                column = GKCellColumn.Outside;
            else
                column = (GKCellColumn)Mathf.Clamp((int)((x + halfWidth) / Soccer.goalWidth * 5f), 0, 4);

            if (y < 0f || y > Soccer.goalHeight)
                row = GKCellRow.Outside;
            else
                row = (GKCellRow)Mathf.Clamp((int)(y / Soccer.goalHeight * 3f), 0, 2);

            polar = new Vector2(new Vector2(x, y).magnitude, Mathf.Atan2(y, x) * Mathf.Rad2Deg);
            goalpost = Mathf.Abs(Mathf.Abs(x) - halfWidth) < 0.3f;
        }
    }
}
