using UnityEngine;

namespace Soccer.Targets
{
    // A target placed by the server on the goal's grid, at a position given in goal units:
    // x from -0.5 (left post) to 0.5 (right post), y from 0 (ground) to 1 (crossbar).
    public class PlaceableTargetBase : TargetBase
    {
        public int gridIndex;
        public float spawnTime;
        public Vector2 startGoalPosition;
        public Vector2 endGoalPosition;

        protected Transform goalCenter;

        public void Place(Transform goal, Vector2 start, Vector2 end, float spawn)
        {
            goalCenter = goal;
            startGoalPosition = start;
            endGoalPosition = end;
            spawnTime = spawn;
            transform.position = GoalToWorld(start);
            if (goal != null)
                transform.rotation = Quaternion.LookRotation(goal.forward, Vector3.up);
        }

        public Vector3 GoalToWorld(Vector2 goalPosition)
        {
            if (goalCenter == null)
                return new Vector3(goalPosition.x * Soccer.goalWidth, goalPosition.y * Soccer.goalHeight, 0f);
            return goalCenter.position + goalCenter.right * (goalPosition.x * Soccer.goalWidth) + Vector3.up * (goalPosition.y * Soccer.goalHeight);
        }
    }
}
