/*
 * Collects one match's statistics for the match-end analytics event. The start and matchmaking
 * calls fill the identity fields, and the gameplay callbacks raise counters and feed kick
 * strengths into a running sum. ParametersBuilder.MatchEnd later reads every field. Nothing resets
 * between matches except Clear, so it must run before the next OnGameStart, or the new counts add
 * onto the old ones. Player and opponent events share one method per kind, split by the isPlayer
 * flag, and only the player's side adds strength samples.
 */
using Soccer;
using Soccer.Player;

namespace SoccerAnalytics.EventsData
{
    public class MatchData
    {
        /// <summary>
        /// How the match ended; it stays None until a SetEndReason overload runs, and MatchEnd
        /// sends the member name as text.
        /// </summary>
        public enum EndReason
        {
            None,
            ServerEnd,
            BotEnd,
            Aborted
        }

        /// <summary>
        /// Set only by OnGameStart and Clear; Clear puts it back to Targets.
        /// </summary>
        public GameplayManager.GameType GameType { get; private set; }
        public GameplayManager.GameStartFlags startFlags;
        /// <summary>
        /// Stays -1 when OnGameStart gets no tier data, and after Clear.
        /// </summary>
        public int tierId = -1;
        public string opponentId = string.Empty;
        public string matchId = string.Empty;
        public string botMotivation = string.Empty;
        public bool isBotMatch;
        public EndReason endReason = EndReason.None;
        public string serverEndType = string.Empty;

        public int shots;
        public int opponentShots;
        public int specialShots;
        public int targetsHit;
        public int targetsMissed;
        public int wallHits;
        public int shotsSaved;
        public int opponentShotsSaved;
        public int shotsUnsaved;
        public int goals;
        public int opponentGoals;
        public int misses;
        public int opponentMisses;
        public int tooEarly;
        public int tooLate;
        public int wrongDirection;
        public int tooHigh;
        public int tooLow;
        public int specialMoves;
        public string lastSpecialMove = string.Empty;
        public int replays;
        /// <summary>
        /// Running total and count behind AverageStrength; each player shot, save, goal or miss
        /// adds one sample through AddStrength.
        /// </summary>
        public float strengthSum;
        public int strengthCount;

        public float AverageStrength
        {
            // The guard makes a match with no samples report 0 instead of dividing zero by zero;
            // for example, a sum of 2.4 over 3 samples gives 0.8.
            get { return strengthCount > 0 ? strengthSum / strengthCount : 0f; }
        }

        public void OnGameStart(GameplayManager.GameType type, TierData tierData, GameplayManager.GameStartFlags flags, string opponent)
        {
            GameType = type;
            startFlags = flags;
            tierId = tierData != null ? tierData.TierId : -1;
            opponentId = opponent;
        }

        public void OnMatchMakingEnd(string id)
        {
            matchId = id;
        }

        /// <summary>
        /// Marks a bot match and overwrites any match id set by OnMatchMakingEnd, since the last
        /// call wins.
        /// </summary>
        public void OnBotMatchStart(string motivation, string id)
        {
            isBotMatch = true;
            botMotivation = motivation;
            matchId = id;
        }

        /// <summary>
        /// Practice, single player and mini game matches are not reported as matches.
        /// </summary>
        public bool IsSpecialMatch()
        {
            // Flags are tested bit by bit, so a start with Practice set alongside other flags
            // still counts as special; a MiniGame type counts whatever the flags are.
            return GameType == GameplayManager.GameType.MiniGame
                || 0 != (startFlags & GameplayManager.GameStartFlags.Practice)
                || 0 != (startFlags & GameplayManager.GameStartFlags.SinglePlayer);
        }

        /// <summary>
        /// For a server-reported end, the enum's member name is kept in serverEndType beside the
        /// ServerEnd reason.
        /// </summary>
        public void SetEndReason(soccer.game_ended.type_enum endType)
        {
            endReason = EndReason.ServerEnd;
            serverEndType = endType.ToString();
        }

        public void SetEndReason(EndReason reason)
        {
            endReason = reason;
            // Cleared so that a server end type recorded earlier does not stay beside a local end
            // reason.
            serverEndType = string.Empty;
        }

        public void OnShot(bool isPlayer, PlayerShots.ShotData shotData)
        {
            if (isPlayer)
            {
                shots++;
                // Special shots are counted only for the player; opponent shots only raise
                // opponentShots.
                if (shotData.isSpecial)
                {
                    specialShots++;
                }
                AddStrength(shotData.strength);
            }
            else
            {
                opponentShots++;
            }
        }

        public void OnTargetMiss()
        {
            targetsMissed++;
        }

        public void OnTargetHit()
        {
            targetsHit++;
        }

        public void OnShotSaved(bool isPlayer, float strength)
        {
            if (isPlayer)
            {
                shotsSaved++;
                AddStrength(strength);
            }
            else
            {
                opponentShotsSaved++;
            }
        }

        public void OnShotUnsaved()
        {
            shotsUnsaved++;
        }

        public void OnWallHit()
        {
            wallHits++;
        }

        public void OnKicksGoal(bool isPlayer, float strength)
        {
            if (isPlayer)
            {
                goals++;
                AddStrength(strength);
            }
            else
            {
                opponentGoals++;
            }
        }

        public void OnKicksMiss(bool isPlayer, PlayerShots.ShotData shotData)
        {
            if (isPlayer)
            {
                misses++;
                AddStrength(shotData.strength);
            }
            else
            {
                opponentMisses++;
            }
        }

        public void OnTooEarly()
        {
            tooEarly++;
        }

        public void OnTooLate()
        {
            tooLate++;
        }

        /// <summary>
        /// Only the latest move's name is kept; earlier moves survive only in the specialMoves
        /// count.
        /// </summary>
        public void OnKicksSpecialMove(Soccer.Soccer.specialMoves specialMove)
        {
            specialMoves++;
            lastSpecialMove = specialMove.ToString();
        }

        public void OnKicksWrongDirection()
        {
            wrongDirection++;
        }

        public void OnKicksTooHigh()
        {
            tooHigh++;
        }

        public void OnKicksTooLow()
        {
            tooLow++;
        }

        public void OnReplay()
        {
            replays++;
        }

        /// <summary>
        /// Shared by all player-side kick callbacks, so AverageStrength weighs every sample
        /// equally.
        /// </summary>
        private void AddStrength(float strength)
        {
            strengthSum += strength;
            strengthCount++;
        }

        /// <summary>
        /// Restores every field to its declared starting value; it must run between matches because
        /// the callbacks only ever increment.
        /// </summary>
        public void Clear()
        {
            GameType = GameplayManager.GameType.Targets;
            startFlags = 0;
            tierId = -1;
            opponentId = string.Empty;
            matchId = string.Empty;
            botMotivation = string.Empty;
            isBotMatch = false;
            endReason = EndReason.None;
            serverEndType = string.Empty;
            shots = 0;
            opponentShots = 0;
            specialShots = 0;
            targetsHit = 0;
            targetsMissed = 0;
            wallHits = 0;
            shotsSaved = 0;
            opponentShotsSaved = 0;
            shotsUnsaved = 0;
            goals = 0;
            opponentGoals = 0;
            misses = 0;
            opponentMisses = 0;
            tooEarly = 0;
            tooLate = 0;
            wrongDirection = 0;
            tooHigh = 0;
            tooLow = 0;
            specialMoves = 0;
            lastSpecialMove = string.Empty;
            replays = 0;
            strengthSum = 0f;
            strengthCount = 0;
        }
    }
}
