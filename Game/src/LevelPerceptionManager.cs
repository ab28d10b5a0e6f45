/*
 * Matches feed OnMatchWithPlayer, which computes a shifted level from the configuration and stores
 * it under the opponent id. GetVisiblePlayerLevel later returns that stored value instead of the
 * real level. LoadConfigFromFile must run first: the default configuration has maxDataInRam 0, so
 * it stores nothing. Entries are kept in a dictionary plus an order list, which together act as a
 * cache evicted by first insertion.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows opponents' levels as the player perceives them: within the configured level spans, an
/// opponent's level is shifted by the span's variation, and the shown value is remembered per
/// opponent (up to maxDataInRam, for maxTimePeriod seconds).
/// </summary>
public class LevelPerceptionManager : Manager<LevelPerceptionManager>
{
    public class Configuration
    {
        public int maxDataInRam;
        public int maxDataOnDisk;
        public int maxTimePeriod;
        public int recoveryPeriod;
        public List<LevelRange> levelRanges;
    }

    /// <summary>
    /// A range applies to players at or above playerLevel. Its spans are chosen by the
    /// opponent-minus-player level difference.
    /// </summary>
    public class LevelRange
    {
        public int playerLevel;
        public List<LevelSpan> levelSpans;
    }

    public class LevelSpan
    {
        public int levelDifference;
        public int baseVariation;
    }

    /// <summary>
    /// The shown level, the real level it was computed from, and the realtimeSinceStartup at which
    /// it was stored.
    /// </summary>
    private class PerceivedLevel
    {
        public int realLevel;
        public int visibleLevel;
        public float time;
    }

    private Configuration configuration = new Configuration();
    private readonly Dictionary<string, PerceivedLevel> perceived = new Dictionary<string, PerceivedLevel>();
    /// <summary>
    /// Opponent ids in first-insertion order; the front is evicted first. Rewriting an existing id
    /// does not move it.
    /// </summary>
    private readonly List<string> order = new List<string>();

    public Configuration CurrentConfiguration
    {
        get { return configuration; }
    }

    public void LoadConfigFromFile()
    {
        if (ConfigurationManager.Instance != null)
        {
            configuration = ConfigurationManager.Instance.ParseLevelPerceptionConfiguration();
        }
    }

    public void OnMatchWithPlayer(string opponentId, int opponentLevel, int playerLevel)
    {
        // A null or empty id, or a maxDataInRam of zero or less, skips both computing and storing.
        if (string.IsNullOrEmpty(opponentId) || configuration.maxDataInRam <= 0)
        {
            return;
        }
        int visible = ComputeVisibleLevel(opponentLevel, playerLevel);
        Remember(opponentId, opponentLevel, visible);
    }

    public int GetVisiblePlayerLevel(string playerId, int realLevel)
    {
        PerceivedLevel entry;
        if (playerId != null && perceived.TryGetValue(playerId, out entry))
        {
            // An entry older than maxTimePeriod seconds counts as expired. A maxTimePeriod of zero
            // or less means entries never expire.
            bool expired = configuration.maxTimePeriod > 0 && Time.realtimeSinceStartup - entry.time > configuration.maxTimePeriod;
            // The cached value is used only while the real level is unchanged. A new real level,
            // an expired entry or an unknown id all return the real level. Expired entries are
            // only ignored and stay until evicted.
            if (!expired && entry.realLevel == realLevel)
            {
                return entry.visibleLevel;
            }
        }
        return realLevel;
    }

    private int ComputeVisibleLevel(int opponentLevel, int playerLevel)
    {
        if (configuration.levelRanges == null)
        {
            return opponentLevel;
        }
        LevelRange range = null;
        // Picks the last listed range whose playerLevel is at or below the player's level. With
        // ranges listed ascending at 1, 10 and 20, a player at 15 gets the range at 10.
        foreach (LevelRange candidate in configuration.levelRanges)
        {
            if (playerLevel >= candidate.playerLevel)
            {
                range = candidate;
            }
        }
        if (range == null || range.levelSpans == null)
        {
            return opponentLevel;
        }
        int difference = opponentLevel - playerLevel;
        LevelSpan span = null;
        // Same rule for spans: the last listed span whose levelDifference is at most opponent
        // minus player. Example: spans at -5, 0 and 5, opponent 12 and player 10 give a difference
        // of 2, which picks the 0 span.
        foreach (LevelSpan candidate in range.levelSpans)
        {
            if (difference >= candidate.levelDifference)
            {
                span = candidate;
            }
        }
        // A difference below every span's threshold leaves the level unshifted.
        if (span == null)
        {
            return opponentLevel;
        }
        // Adds the span's variation, with the shown level never below 1. Level 12 with variation
        // -1 shows 11; level 2 with variation -3 shows 1.
        return Mathf.Max(1, opponentLevel + span.baseVariation);
    }

    private void Remember(string opponentId, int realLevel, int visibleLevel)
    {
        if (!perceived.ContainsKey(opponentId))
        {
            order.Add(opponentId);
        }
        perceived[opponentId] = new PerceivedLevel { realLevel = realLevel, visibleLevel = visibleLevel, time = Time.realtimeSinceStartup };
        // Drops the oldest ids until at most maxDataInRam remain. A newly added id sits at the end
        // and is not the one removed.
        while (order.Count > configuration.maxDataInRam)
        {
            perceived.Remove(order[0]);
            order.RemoveAt(0);
        }
    }
}
