/*
 * Holds one configured achievement and the player's place in it. currentLevel indexes levelIds,
 * levelObjectives and prizeTable in parallel, and progress counts matching events within that
 * level. A caller first asks Matches whether an event counts and then calls AddProgress, which
 * moves to the next level when the objective is reached. The level id must therefore be read
 * before that call, because it changes afterwards. Titles and descriptions go through the
 * localization manager when one exists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// An achievement of the configuration. Events of its action type whose values fit its action
/// format ("key=value;key=value", all must match; an empty format matches every event) count
/// towards the objective of its current level.
/// </summary>
public class Achievement
{
    public class AchiReward
    {
        public int amount;
        public bool isCash;

        public AchiReward(int amount, bool isCash)
        {
            this.amount = amount;
            this.isCash = isCash;
        }
    }

    public int id;
    public string[] androidIds;
    public bool hidden;
    public Type actionType;
    public string actionFormat;
    public bool useProgressBar;
    public string titleTemplate;
    public string descriptionTemplate;
    public int[] levelIds;
    public int[] levelObjectives;
    public AchiReward[] prizeTable;
    public int sortingOrder;
    public int minVersion;
    public int maxVersion;

    /// <summary>
    /// Index of the level being worked on. It reaches LevelCount once every level is done, which is
    /// what IsCompleted tests.
    /// </summary>
    public int currentLevel;
    public int progress;

    public Achievement(int id, string[] androidIds, bool hidden, Type actionType, string actionFormat, bool useProgressBar,
        string titleTemplate, string descriptionTemplate, int[] levelIds, int[] levelObjectives, AchiReward[] prizeTable,
        int sortingOrder, int minVersion, int maxVersion)
    {
        this.id = id;
        this.androidIds = androidIds;
        this.hidden = hidden;
        this.actionType = actionType;
        this.actionFormat = actionFormat;
        this.useProgressBar = useProgressBar;
        this.titleTemplate = titleTemplate;
        this.descriptionTemplate = descriptionTemplate;
        // Null tables become empty arrays, so an achievement without levels counts as completed
        // from the start and no property needs a null check.
        this.levelIds = levelIds ?? new int[0];
        this.levelObjectives = levelObjectives ?? new int[0];
        this.prizeTable = prizeTable ?? new AchiReward[0];
        this.sortingOrder = sortingOrder;
        this.minVersion = minVersion;
        this.maxVersion = maxVersion;
    }

    public int LevelCount
    {
        get { return levelIds.Length; }
    }

    public bool IsCompleted
    {
        get { return currentLevel >= LevelCount; }
    }

    public int CurrentLevelId
    {
        // -1 stands for no level once the achievement is completed.
        get { return IsCompleted ? -1 : levelIds[currentLevel]; }
    }

    public int CurrentObjective
    {
        // Gives 0 when the achievement is completed or when levelObjectives is shorter than
        // levelIds, so the lookup never indexes past the table.
        get { return IsCompleted || currentLevel >= levelObjectives.Length ? 0 : levelObjectives[currentLevel]; }
    }

    public AchiReward CurrentReward
    {
        // This does not test IsCompleted; it is null whenever currentLevel is past the prize
        // table.
        get { return currentLevel < prizeTable.Length ? prizeTable[currentLevel] : null; }
    }

    public string GetTitle()
    {
        return Localize(titleTemplate);
    }

    public string GetDescription()
    {
        // Every "$" in the translated text becomes the current objective, so objective 25 turns
        // "$" into "25"; a completed achievement shows 0.
        return Localize(descriptionTemplate).Replace("$", CurrentObjective.ToString());
    }

    public bool Matches(Type eventType, Dictionary<string, object> data)
    {
        // An achievement with no action type matches nothing.
        if (actionType == null || actionType != eventType)
        {
            return false;
        }
        if (string.IsNullOrEmpty(actionFormat))
        {
            return true;
        }
        // Example: format "mode=cup; won=true" with data {mode: "Cup", won: true} passes, because
        // true becomes "True" and the comparison ignores case; data without won fails.
        foreach (string condition in actionFormat.Split(';'))
        {
            string[] pair = condition.Split('=');
            // Pieces without exactly one "=" are skipped, including the empty piece a trailing ";"
            // leaves.
            if (pair.Length != 2)
            {
                continue;
            }
            object value;
            // A missing key, a null value or null data fails the whole match.
            if (data == null || !data.TryGetValue(pair[0].Trim(), out value) || value == null)
            {
                return false;
            }
            string actual = Convert.ToString(value, CultureInfo.InvariantCulture);
            if (!string.Equals(actual, pair[1].Trim(), StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Counts one matching event; returns true when it completes the current level.
    /// </summary>
    public bool AddProgress(int amount)
    {
        if (IsCompleted)
        {
            return false;
        }
        progress += amount;
        // A level whose objective is 0 completes on its first event. Any amount above the
        // objective is dropped, since progress restarts at 0.
        if (progress >= CurrentObjective)
        {
            progress = 0;
            currentLevel++;
            return true;
        }
        return false;
    }

    private static string Localize(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return string.Empty;
        }
        // Without a localization manager the raw key is shown.
        return LocalizationManager.Instance != null ? LocalizationManager.Instance.GetLocaleString(key) : key;
    }
}
