/*
 * Works out a placed target's position in goal units from match time, so it can be computed for
 * any moment, including the future. It travels from start to end and back at a constant speed, and
 * UpdatePosition applies the position each frame until the target is hit.
 */
using UnityEngine;

namespace Soccer.Targets
{
    // A placed target that goes back and forth between its start and end positions, at speed
    // goal units per second.
    public class MovableTargetBase : PlaceableTargetBase
    {
        public float speed;

        public override bool IsMoving { get { return speed > 0f && startGoalPosition != endGoalPosition; } }

        public Vector2 GoalPositionAt(float matchTime)
        {
            if (!IsMoving)
                return startGoalPosition;
            // IsMoving guarantees the start and end differ, so length is never zero here.
            float length = (endGoalPosition - startGoalPosition).magnitude;
            float travelled = Mathf.Max(0f, matchTime - spawnTime) * speed;
            // Example: for a path length of 0.2 and a speed of 0.15, after 2 s the target has
            // travelled 0.3. That is 1.5 lengths, which PingPong turns into 0.5, the midpoint on
            // the way back.
            float t = Mathf.PingPong(travelled / length, 1f);
            return Vector2.Lerp(startGoalPosition, endGoalPosition, t);
        }

        public override Vector3 GetFutureWorldPosition(float matchTime)
        {
            return GoalToWorld(GoalPositionAt(matchTime));
        }

        public void UpdatePosition(float matchTime)
        {
            // A hit target stays where it was struck.
            if (IsMoving && !IsHit)
                transform.position = GetFutureWorldPosition(matchTime);
        }
    }
}
