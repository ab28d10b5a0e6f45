/*
 * Counts one player's shots, goals, misses and target hits in a match and sums the points of the
 * target parts hit; OnStartGame zeroes everything. Each counter moves only through its own method,
 * so the caller records a shot and its outcome with separate calls.
 */
using System;
using Soccer.Targets;

namespace Soccer.Player
{
    // The running tally of one player's shots in a match.
    [Serializable]
    public class PlayerStats
    {
        public int shots;
        public int goals;
        public int goalMisses;
        public int targetHits;
        public int targetMisses;
        public int score;

        public void OnStartGame()
        {
            shots = goals = goalMisses = targetHits = targetMisses = score = 0;
        }

        public void AddShoot()
        {
            ++shots;
        }

        public void AddGoal()
        {
            ++goals;
        }

        public void AddGoalMiss()
        {
            ++goalMisses;
        }

        public void AddTargetHit()
        {
            ++targetHits;
        }

        public void AddTargetMiss()
        {
            ++targetMisses;
        }

        public void AddScore(TargetType type, TargetPart part)
        {
            // Points come from the configuration for each target type and part. Without a
            // ConfigurationManager the score stays as it is.
            if (ConfigurationManager.Instance != null)
                score += ConfigurationManager.Instance.GetTargetPoints(type, part);
        }
    }
}
