/*
 * A kick-off spot that is linked to its neighbours through next and prev, with one occupancy flag
 * for each of two player IDs. PlacePlayer marks a player and returns a side angle when the other
 * player is already there. GetPosition then turns that angle and a distance offset into a world
 * position, rotated around the goal on the horizontal plane at the spot's own height.
 */
using UnityEngine;

namespace Soccer.Stage
{
    // One kick-off spot of a ShootPositionsGroup ring. Two strikers can share a spot: the second
    // one stands a little aside, turned around the goal by sideAngle.
    public class ShootPosition : MonoBehaviour
    {
        public int index;
        public ShootPosition next;
        public ShootPosition prev;
        public float sideAngle = 4f;

        readonly bool[] occupied = new bool[2];

        public Vector3 GetPosition(Vector3 goalPosition, float offsetAngle, int playerId, float offsetDistance)
        {
            Vector3 fromGoal = transform.position - goalPosition;
            fromGoal.y = 0f;
            float distance = fromGoal.magnitude;
            // This guard keeps a spot lying on the goal position from dividing by zero. The
            // direction then stays zero and the result is the goal position.
            if (distance > 1e-4f)
            {
                fromGoal /= distance;
            }
            fromGoal = Quaternion.AngleAxis(offsetAngle, Vector3.up) * fromGoal;
            // For example, a spot 11 m from the goal with offsetAngle 4 lands 11 m away, turned 4
            // degrees around the goal's vertical axis.
            Vector3 position = goalPosition + fromGoal * (distance + offsetDistance);
            position.y = transform.position.y;
            return position;
        }

        public void PlacePlayer(GameplayManager.StateData data, int playerId, out float offsetAngle, out float offsetDistance)
        {
            // IDs outside 0..1 are clamped, so any ID above 1 shares slot 1 and a negative ID
            // shares slot 0.
            int id = Mathf.Clamp(playerId, 0, occupied.Length - 1);
            int other = 1 - id;
            offsetDistance = 0f;
            // Whoever arrives first stays centred with 0. A later player 1 gets +sideAngle and a
            // later player 0 gets -sideAngle, so the two stand on opposite sides.
            offsetAngle = occupied[other] ? (id == 0 ? -sideAngle : sideAngle) : 0f;
            occupied[id] = true;
        }

        public void RemovePlayer(int playerId)
        {
            occupied[Mathf.Clamp(playerId, 0, occupied.Length - 1)] = false;
        }

        public bool IsOccupied(int playerId)
        {
            return occupied[Mathf.Clamp(playerId, 0, occupied.Length - 1)];
        }

        public void ResetFlags()
        {
            for (int i = 0; i < occupied.Length; ++i)
                occupied[i] = false;
        }
    }
}
