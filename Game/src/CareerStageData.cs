/*
 * The constructor sets a stage's placement and economy; configuration then fills the rest.
 * ParseStarsConfiguration turns a list of medal scores into numbered CareerStarsData entries.
 * parseGameplayConfiguration writes JSON values into this stage or, through reflection in
 * SetField, into minigameData's public fields. The copy constructor takes the source's
 * minigameData as is, while StarsDataList gets a new list holding the same entries.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A stage of the career: where it sits (chapter, position), its kind, fees and prize, the
/// scores that give one, two or three medals, the medals the player holds, and the mini-game
/// rules read from its gameplay JSON.
/// </summary>
public class CareerStageData
{
    public int ID;

    public int chapterID;

    public int positionInChapter;

    public int globalIndex;

    public Vector3 position;

    public Vector3 scale;

    public string stageName;

    public string customTitle;

    public CareerManager.CareerStageTypes stageType;

    public int entryFee;

    public int betEntryFee;

    public CareerManager.CareerPrizeTypes prizeType;

    public string prizeId;

    public int winPrize;

    public string infoImageId;

    public string infoTitleId;

    public string infoDescrId;

    public string gameplayConfigJson;

    public MiniGameData minigameData = new MiniGameData();

    public Soccer.Soccer.AISkillLevel AiSkillLevel;

    public int fromClientVersion;

    /// <summary>
    /// Defaults to int.MaxValue, so a stage read without an upper bound has none.
    /// </summary>
    public int toClientVersion = int.MaxValue;

    /// <summary>
    /// Default tier, replaced when the gameplay JSON has a multiPlayerTierId key.
    /// </summary>
    public int multiPlayerTierId = 1;

    public string packageName;

    /// <summary>
    /// Above zero it marks the stage as played for AlreadyPlayed; the copy constructor carries it
    /// over but not starsWon.
    /// </summary>
    public int stars;

    public int starsWon;

    public List<CareerManager.CareerStarsData> StarsDataList = new List<CareerManager.CareerStarsData>();

    public CareerStageData(int id, int chapterId, int positionInChapter, int globalIndex, Vector3 position, Vector3 scale, string stageName, string customTitle, CareerManager.CareerStageTypes stageType, int entryFee, int betEntryFee, CareerManager.CareerPrizeTypes prizeType, string prizeId, int prizeAmount)
    {
        ID = id;
        chapterID = chapterId;
        this.positionInChapter = positionInChapter;
        this.globalIndex = globalIndex;
        this.position = position;
        this.scale = scale;
        this.stageName = stageName;
        this.customTitle = customTitle;
        this.stageType = stageType;
        this.entryFee = entryFee;
        this.betEntryFee = betEntryFee;
        this.prizeType = prizeType;
        this.prizeId = prizeId;
        winPrize = prizeAmount;
    }

    /// <summary>
    /// A copy of an alternative stage, placed in a chapter.
    /// </summary>
    public CareerStageData(CareerStageData other, int chapterId, int positionInChapter, int globalIndex)
        : this(other.ID, chapterId, positionInChapter, globalIndex, other.position, other.scale, other.stageName, other.customTitle, other.stageType, other.entryFee, other.betEntryFee, other.prizeType, other.prizeId, other.winPrize)
    {
        infoImageId = other.infoImageId;
        infoTitleId = other.infoTitleId;
        infoDescrId = other.infoDescrId;
        gameplayConfigJson = other.gameplayConfigJson;
        // The source's object is assigned, not rebuilt from gameplayConfigJson.
        minigameData = other.minigameData;
        AiSkillLevel = other.AiSkillLevel;
        fromClientVersion = other.fromClientVersion;
        toClientVersion = other.toClientVersion;
        multiPlayerTierId = other.multiPlayerTierId;
        packageName = other.packageName;
        stars = other.stars;
        // A new list with the same entries, so adding to or removing from one stage's list leaves
        // the other's alone.
        StarsDataList = new List<CareerManager.CareerStarsData>(other.StarsDataList);
    }

    public bool AlreadyPlayed()
    {
        return stars > 0;
    }

    /// <summary>
    /// The scores for one, two and three medals, in that order.
    /// </summary>
    public void ParseStarsConfiguration(List<int> starsConfiguration)
    {
        // Replaces any earlier list rather than appending; a null argument throws at Count.
        StarsDataList = new List<CareerManager.CareerStarsData>();
        for (int i = 0; i < starsConfiguration.Count; i++)
        {
            // Entry i gets medal number i + 1 and score i, so [100, 250, 500] gives (1, 100), (2,
            // 250), (3, 500).
            StarsDataList.Add(new CareerManager.CareerStarsData(i + 1, starsConfiguration[i]));
        }
    }

    /// <summary>
    /// Reads the gameplay JSON: the stage's own keys (multiPlayerTierId, packageName) and, for
    /// every other key, the mini-game field of that name.
    /// </summary>
    public void parseGameplayConfiguration()
    {
        // When the JSON's top level is not an object the cast gives null and nothing changes.
        Dictionary<string, object> dict = DALTETEC.JSON.Json.Deserialize(gameplayConfigJson) as Dictionary<string, object>;
        if (dict == null)
        {
            return;
        }
        foreach (KeyValuePair<string, object> pair in dict)
        {
            if (pair.Key == "multiPlayerTierId")
            {
                // Convert handles whichever numeric type the parser produced; a non-numeric string
                // throws a FormatException.
                multiPlayerTierId = Convert.ToInt32(pair.Value);
            }
            else if (pair.Key == "packageName")
            {
                // A value that is not a string leaves packageName null.
                packageName = pair.Value as string;
            }
            else
            {
                // Keys that match no public field of minigameData are ignored by SetField.
                SetField(minigameData, pair.Key, pair.Value);
            }
        }
    }

    private static void SetField(object target, string fieldName, object value)
    {
        // Only public instance fields are found, and the name must match the key's case exactly.
        FieldInfo field = target.GetType().GetField(fieldName, BindingFlags.Public | BindingFlags.Instance);
        // A JSON null leaves the field at its current value.
        if (field == null || value == null)
        {
            return;
        }
        if (field.FieldType.IsEnum)
        {
            // Case-insensitive, so "easy" sets a member named Easy; a numeric string such as "2"
            // sets the member with that value, and an unknown name throws an ArgumentException.
            field.SetValue(target, Enum.Parse(field.FieldType, value.ToString(), true));
        }
        else if (field.FieldType == typeof(bool) || field.FieldType == typeof(int) || field.FieldType == typeof(float) || field.FieldType == typeof(string) || field.FieldType == typeof(double) || field.FieldType == typeof(long))
        {
            // Invariant culture reads "0.5" as one half on any device locale; a parsed double 1.5
            // becomes 1.5f for a float field, and a value too large for an int throws an
            // OverflowException. Fields of any other type, such as lists, are skipped.
            field.SetValue(target, Convert.ChangeType(value, field.FieldType, System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
