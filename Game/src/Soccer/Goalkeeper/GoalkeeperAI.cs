/*
 * Prepares the bot keeper's dive for each shot. PreparePlunge rolls against the skill level's read
 * chance, picks a dive target and a start time, and ShouldPlunge then reports true once that time
 * has come, until EndPlunge clears it. It reads the crossing point and crossing time that the
 * keeper behaviour predicted when the shot was taken, so that prediction must exist first.
 */
using UnityEngine;

namespace Soccer.Goalkeeper
{
    // The bot's goalkeeper: when a shot comes, decides (by its skill) whether it reads it, where
    // it dives and when it starts.
    public class GoalkeeperAI : MonoBehaviour
    {
        public Soccer.AISkillLevel skillLevel = Soccer.AISkillLevel.medium;
        public int replaysToShow;
        public int replayShowCount;
        // Chance, per skill level, that the keeper dives to the right spot.
        public float[] readChance = { 0.15f, 0.25f, 0.4f, 0.55f, 0.7f, 0.8f };
        public float reactionTime = 0.15f;

        public Vector3 DiveTarget { get; private set; }
        public bool ReadsShot { get; private set; }

        bool prepared;
        float plungeTime;

        public void InitGoalkeeperAI()
        {
            prepared = false;
            replayShowCount = 0;
        }

        public float GetFakeInputLag()
        {
            return Random.Range(0.05f, 0.15f);
        }

        public void PreparePlunge(GameplayManager.StateData data)
        {
            GoalkeeperBehaviour keeper = data.otherGoalkeeper;
            Vector3 predicted = keeper.predictedPoint;
            // The skill level indexes readChance and is clamped to its length; e.g. index 3 gives
            // 0.55.
            float chance = readChance[Mathf.Clamp((int)skillLevel, 0, readChance.Length - 1)];
            ReadsShot = Random.value < chance;

            if (ReadsShot)
            {
                DiveTarget = predicted;
            }
            else
            {
                Transform goal = data.goalCenter;
                Vector3 side = goal != null ? goal.right : Vector3.right;
                Vector3 centre = goal != null ? goal.position : Vector3.zero;
                float lateral = Vector3.Dot(predicted - centre, side);
                // A misread dive goes to the half opposite the predicted crossing, at least 0.5
                // from the centre and at a random height 0.3 inside the posts' height.
                float guess = lateral > 0f ? Random.Range(-Soccer.goalWidth * 0.5f, -0.5f) : Random.Range(0.5f, Soccer.goalWidth * 0.5f);
                DiveTarget = centre + side * guess + Vector3.up * Random.Range(0.3f, Soccer.goalHeight - 0.3f);
            }

            float startTime = data.ballPhysics != null ? data.ballPhysics.startShotTime : TimeManager.time;
            // Start is the shot's start, plus the wait before a full dive must begin, plus a
            // reaction delay that shrinks 10% per skill step; e.g. crossing at 0.9 s, dive 0.45 s,
            // level 2 gives 0.45 + 0.15 × 0.8 = 0.57 s.
            plungeTime = startTime + Mathf.Max(keeper.gkPlaneBallIntersectTime - keeper.diveTime, 0f) + reactionTime * (1f - 0.1f * (int)skillLevel);
            prepared = true;
        }

        public bool ShouldPlunge(GameplayManager.StateData data)
        {
            return prepared && TimeManager.time >= plungeTime;
        }

        public void EndPlunge(GameplayManager.StateData data)
        {
            prepared = false;
        }

        public void OnReplay(float shotTime)
        {
            ++replayShowCount;
        }
    }
}
