/*
 * Holds the achievement list taken from the configuration and sets each achievement's level from
 * the static list of server-completed level ids. Callers report game events through
 * AchievementEvent<T>, where the type argument selects achievements by action type. Each level-up
 * is appended to the completed, to-collect and latest lists, raises OnAchievementLeveledUp, and
 * shows feedback for visible achievements. The manager initializes itself lazily on the first
 * event if nobody called Initialize.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Counts the game's achievement events against the configured achievements. The server's
/// session state gives the completed levels and those waiting to be collected.
/// </summary>
public class AchievementsManager : MonoBehaviour
{
    public class AchievementEventArgs : EventArgs
    {
        public Achievement achievement;
        public int levelId;

        public AchievementEventArgs(Achievement achievement, int levelId)
        {
            this.achievement = achievement;
            this.levelId = levelId;
        }
    }

    public static AchievementsManager Instance { get; private set; }

    /// <summary>
    /// These lists are static, so the server's completed and collectable level ids survive
    /// ResetAllAchievements and are shared by every instance; AchievementEvent appends to both.
    /// </summary>
    public static List<int> completedAchiesLevels = new List<int>();
    public static List<int> achiLevelsToCollect = new List<int>();

    public event EventHandler<AchievementEventArgs> OnAchievementLeveledUp;

    private List<Achievement> achievements;
    /// <summary>
    /// Level ids completed since GetLatestAchievements last drained this list.
    /// </summary>
    private readonly List<int> latestAchievements = new List<int>();

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public bool IsInitialized()
    {
        return achievements != null;
    }

    public void Initialize()
    {
        // Without a configuration manager the list stays null, so IsInitialized stays false and
        // the next AchievementEvent tries again.
        if (ConfigurationManager.Instance == null)
        {
            return;
        }
        achievements = ConfigurationManager.Instance.GetParsedAchiList();
        ApplyCompletedLevels();
    }

    /// <summary>
    /// Takes the achievement list again from the configuration, levels set from the completed
    /// levels the server sent.
    /// </summary>
    public void ResetAllAchievements()
    {
        // Unlike Initialize, a missing configuration gives an empty list here, which counts as
        // initialized.
        achievements = ConfigurationManager.Instance != null ? ConfigurationManager.Instance.GetParsedAchiList() : new List<Achievement>();
        ApplyCompletedLevels();
    }

    public List<Achievement> GetAchievements()
    {
        return achievements ?? new List<Achievement>();
    }

    public void AchievementEvent<T>(Dictionary<string, object> data)
    {
        if (!IsInitialized())
        {
            Initialize();
        }
        if (achievements == null)
        {
            return;
        }
        foreach (Achievement achievement in achievements)
        {
            if (!achievement.Matches(typeof(T), data))
            {
                continue;
            }
            // Read before AddProgress, which advances currentLevel; after that call CurrentLevelId
            // would name the next level or -1.
            int levelId = achievement.CurrentLevelId;
            if (achievement.AddProgress(1))
            {
                completedAchiesLevels.Add(levelId);
                achiLevelsToCollect.Add(levelId);
                latestAchievements.Add(levelId);
                if (OnAchievementLeveledUp != null)
                {
                    OnAchievementLeveledUp(this, new AchievementEventArgs(achievement, levelId));
                }
                // Hidden achievements level up without on-screen feedback.
                if (!achievement.hidden && UIRoot.Instance != null)
                {
                    UIRoot.Instance.ShowAchievementFeedback(achievement);
                }
            }
        }
    }

    /// <summary>
    /// The level ids completed since the last call, comma separated.
    /// </summary>
    public string GetLatestAchievements()
    {
        StringBuilder builder = new StringBuilder();
        // Example: a list of [12, 15] gives "12,15", and a second call then gives an empty string.
        for (int i = 0; i < latestAchievements.Count; i++)
        {
            if (i > 0)
            {
                builder.Append(',');
            }
            builder.Append(latestAchievements[i]);
        }
        latestAchievements.Clear();
        return builder.ToString();
    }

    public int GetCollectableAchievementsCount(bool includeHidden)
    {
        if (achiLevelsToCollect == null)
        {
            return 0;
        }
        if (includeHidden || achievements == null)
        {
            return achiLevelsToCollect.Count;
        }
        int count = 0;
        foreach (int levelId in achiLevelsToCollect)
        {
            // The first achievement whose levelIds contains the id decides. An id that no
            // achievement lists is counted as visible.
            Achievement achievement = achievements.Find(a => Array.IndexOf(a.levelIds, levelId) >= 0);
            if (achievement == null || !achievement.hidden)
            {
                count++;
            }
        }
        return count;
    }

    private void ApplyCompletedLevels()
    {
        if (achievements == null || completedAchiesLevels == null)
        {
            return;
        }
        foreach (Achievement achievement in achievements)
        {
            // Each achievement restarts at level 0 with no progress and moves up only through an
            // unbroken run of completed ids. With levelIds {4, 5, 6} and completed {4, 5} it lands
            // on level 2 (id 6); with only {5} completed it stays at 0.
            achievement.currentLevel = 0;
            achievement.progress = 0;
            while (!achievement.IsCompleted && completedAchiesLevels.Contains(achievement.CurrentLevelId))
            {
                achievement.currentLevel++;
            }
        }
    }
}
