/*
 * The game drives the bot in three steps. OnBeginThink sets when thinking ends. OnThink is then
 * polled and returns false until that time, or while the bot is frozen. After that it picks hit or
 * miss, a target, a power and a curve, hands them to the shot computer and returns true. Higher
 * skill levels think faster, hit more often and may shoot harder.
 */
using UnityEngine;
using Soccer.Targets;

namespace Soccer.Player
{
    // The bot striker: thinks a moment, picks a target (a target in the goal when there are
    // some, else a corner away from the keeper) and shoots with an accuracy set by its skill.
    public class PlayerAI : MonoBehaviour
    {
        public Soccer.AISkillLevel skillLevel = Soccer.AISkillLevel.medium;
        public int powerBallStat = 1;
        public int curveBallStat = 1;
        public int accuracyBallStat = 1;
        public bool forceShoot;
        public bool hasUsedTrickShot;
        public float useTrickShotProbability;
        public float thinkTimeMin = 1.0f;
        public float thinkTimeMax = 2.5f;
        // Chance, per skill level, that the bot's shot goes where it aims.
        public float[] hitChance = { 0.3f, 0.45f, 0.6f, 0.72f, 0.82f, 0.9f };

        /// <summary>
        /// Kept from InitPlayerAI; in penalty kicks it makes ChooseTarget ignore the active
        /// targets.
        /// </summary>
        GameplayManager.GameType gameType;
        bool frozen;
        /// <summary>
        /// The TimeManager time after which OnThink may shoot.
        /// </summary>
        float thinkUntil;

        public bool Frozen { get { return frozen; } }

        public void InitPlayerAI(GameplayManager.GameType type)
        {
            gameType = type;
            hasUsedTrickShot = false;
            forceShoot = false;
            frozen = false;
        }

        public void FreezeBot()
        {
            frozen = true;
        }

        public void UnfreezeBot()
        {
            frozen = false;
        }

        public void OnBeginThink(GameplayManager.StateData data)
        {
            // Skill level index 0 gives a factor of 1.0 and index 5 gives 1.5. With the default
            // 1.0–2.5 s, index 5 thinks for between about 0.67 and 1.67 s.
            float skill = 1f + 0.1f * (int)skillLevel;
            thinkUntil = TimeManager.time + Random.Range(thinkTimeMin, thinkTimeMax) / skill;
        }

        public bool OnThink(GameplayManager.StateData data)
        {
            if (frozen || TimeManager.time < thinkUntil)
                return false;

            // Levels past the end of hitChance use its last entry. With the default table, level
            // index 2 hits when Random.value < 0.6.
            bool hits = Random.value < hitChance[Mathf.Clamp((int)skillLevel, 0, hitChance.Length - 1)];
            Vector3 target = ChooseTarget(data, hits);
            // The upper bound grows with the level: index 0 gives 0.3–0.6 and index 5 gives
            // 0.3–1.0.
            float strength = Random.Range(0.3f, 0.6f + 0.08f * (int)skillLevel);
            // A random sideways curve between −20 and 20.
            float lateral = Random.Range(-20f, 20f);
            data.otherPlayerShots.ComputeAIShotData(data, target, strength, lateral, !hits, 0f);
            return true;
        }

        public void OnEndThink(GameplayManager.StateData data)
        {
        }

        Vector3 ChooseTarget(GameplayManager.StateData data, bool hits)
        {
            Transform goal = data.goalCenter;
            Vector3 centre = goal != null ? goal.position : Vector3.zero;
            Vector3 right = goal != null ? goal.right : Vector3.right;
            Vector3 aim;

            var targets = data.targetsManager != null ? data.targetsManager.GetActiveTargets() : null;
            // With active targets, except in penalty kicks, one is chosen at random and its
            // position is asked for one second past the current match time.
            if (targets != null && targets.Count > 0 && gameType != GameplayManager.GameType.PenaltyKicks)
            {
                TargetBase t = targets[Random.Range(0, targets.Count)];
                aim = t.GetFutureWorldPosition(Manager<GameplayManager>.Get().GetMatchTime() + 1f);
            }
            else
            {
                // Otherwise the bot picks a random side and aims at least 1.5 from the centre. The
                // aim stays 0.4 inside the goal's side edge, 0.4 below its top and 0.4 above the
                // ground.
                float side = Random.value < 0.5f ? -1f : 1f;
                aim = centre + right * side * Random.Range(1.5f, Soccer.goalWidth * 0.5f - 0.4f) + Vector3.up * Random.Range(0.4f, Soccer.goalHeight - 0.4f);
            }

            if (!hits)
            {
                // A miss moves the aim 0.8 to 2.5 out in a random direction. The vertical part is
                // made positive, so a miss goes wide or high, never low.
                Vector2 miss = Random.insideUnitCircle.normalized * Random.Range(0.8f, 2.5f);
                aim += right * miss.x + Vector3.up * Mathf.Abs(miss.y);
            }
            return aim;
        }
    }
}
