/*
 * Initialize takes the configuration's chapter, stage, UI and prize tables and replaces nulls with
 * empty ones. SetupCareerStatus then stores the server's status and recounts stars onto the stage
 * and chapter objects; OnUserChanged does the same after resetting the per-user state. Health is
 * not ticked by a timer: every read of Health or TimeToFullLifes first credits the whole lives
 * earned since healthTimestamp, in real time. Infinite matches come either from a timed window
 * started by StartInfiniteMatches or from the endless offer, which needs both the configuration
 * flag and ownership.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The career: chapters and stages from the configuration, the player's stars on each, lives
/// (health) that refill over time, and the infinite-matches offer.
/// </summary>
public class CareerManager : MonoBehaviour
{
    public enum CareerStageTypes
    {
        single,
        multi,
        mini
    }

    public enum CareerPrizeTypes
    {
        none,
        coins,
        cash,
        bag,
        item
    }

    public class CareerStarsData
    {
        public int stars;
        public int value;

        public CareerStarsData(int stars, int value)
        {
            this.stars = stars;
            this.value = value;
        }
    }

    public class CareerPrizeData
    {
        public string prizeID;
        public string purchaseType;
        public int purchaseID;
    }

    public static int CAREER_UNLOCK_LEVEL = 2;
    public static bool CAREER_TIER_POPUP_AUTO_OPEN = true;
    public const int DEFAULT_MAX_HEALTH = 5;
    public const float DEFAULT_SECONDS_PER_LIFE = 1800f;

    public static CareerManager Instance { get; private set; }

    /// <summary>
    /// Cleared by both UpdateCareerStatus and SetupCareerStatus.
    /// </summary>
    public bool WaitingUpdateStatus;
    public int StageStarsBeforeGame;
    public bool NextStageWasLocked;
    public int NextStageWas = -1;

    private Dictionary<int, CareerChapterData> chapters = new Dictionary<int, CareerChapterData>();
    private Dictionary<int, CareerStageData> stages = new Dictionary<int, CareerStageData>();
    private Dictionary<int, CareerChapterUiData> chaptersUi = new Dictionary<int, CareerChapterUiData>();
    private Dictionary<string, CareerPrizeData> prizes = new Dictionary<string, CareerPrizeData>();

    private int currentStageId = -1;
    private int currentChapterId = -1;
    private int health = DEFAULT_MAX_HEALTH;
    /// <summary>
    /// Real time, from Time.realtimeSinceStartup, at which the current partial life began to
    /// refill; the game's time scale does not affect it.
    /// </summary>
    private float healthTimestamp;
    /// <summary>
    /// Negative means no timed infinite-matches window has been started.
    /// </summary>
    private float infiniteMatchesStart = -1f;
    private float infiniteMatchesDuration;
    private bool endlessInfiniteMatchesEnabled;
    private int endlessInfiniteMatchesProductId;
    private bool endlessInfiniteMatchesActive;
    private soccer.career_status_data careerStatus;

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

    public void Initialize(Dictionary<int, CareerChapterData> chaptersMasterList, Dictionary<int, CareerStageData> stagesMasterList,
        Dictionary<int, CareerChapterUiData> chaptersUiData, Dictionary<string, CareerPrizeData> prizeMasterList)
    {
        // Null tables become empty dictionaries, so lookups and loops never meet null. Stars are
        // not recounted here.
        chapters = chaptersMasterList ?? new Dictionary<int, CareerChapterData>();
        stages = stagesMasterList ?? new Dictionary<int, CareerStageData>();
        chaptersUi = chaptersUiData ?? new Dictionary<int, CareerChapterUiData>();
        prizes = prizeMasterList ?? new Dictionary<string, CareerPrizeData>();
    }

    public void OnConfigDataParsed()
    {
        SetupEndlessInfiniteMatches();
    }

    public void OnUserChanged()
    {
        currentStageId = -1;
        currentChapterId = -1;
        // A new user starts at full health, with the refill clock at now and no infinite matches
        // of either kind.
        health = MaxHealth;
        healthTimestamp = Time.realtimeSinceStartup;
        infiniteMatchesStart = -1f;
        endlessInfiniteMatchesActive = false;
        SetStars();
    }

    /// <summary>
    /// Sets the current stage and chapter; -1 keeps the current one (or picks the first stage).
    /// </summary>
    public void UpdateCareerStatus(int stageId, int chapterId)
    {
        if (stageId >= 0)
        {
            currentStageId = stageId;
        }
        if (chapterId >= 0)
        {
            currentChapterId = chapterId;
        }
        // Only the chapter gets a default, the lowest chapter id: keys {3, 1, 2} give 1.
        // currentStageId stays -1 until a stage is given.
        if (currentChapterId < 0 && chapters.Count > 0)
        {
            foreach (int id in chapters.Keys)
            {
                if (currentChapterId < 0 || id < currentChapterId)
                {
                    currentChapterId = id;
                }
            }
        }
        WaitingUpdateStatus = false;
    }

    public void SetupCareerStatus(soccer.career_status_data status)
    {
        careerStatus = status;
        SetStars();
        WaitingUpdateStatus = false;
    }

    /// <summary>The stages' stars as the career status gives them (none for a stage it doesn't list); a chapter's
    /// are its stages'.</summary>
    private void SetStars()
    {
        foreach (CareerStageData stage in stages.Values)
        {
            // Zeroed first, so a stage the status doesn't list ends at 0 stars; listed ids with no
            // matching stage are ignored.
            stage.stars = 0;
        }
        if (careerStatus != null)
        {
            foreach (soccer.career_stage played in careerStatus.stages)
            {
                CareerStageData stage;
                if (stages.TryGetValue(played.id, out stage))
                {
                    stage.stars = played.stars;
                }
            }
        }
        foreach (CareerChapterData chapter in chapters.Values)
        {
            // Chapter totals are rebuilt from the stage objects in chapter.stages.
            chapter.stars = 0;
            foreach (CareerStageData stage in chapter.stages)
            {
                chapter.stars += stage.stars;
            }
        }
    }

    public soccer.career_status_data CareerStatus
    {
        get { return careerStatus; }
    }

    /// <summary>
    /// Reads the endless infinite-matches offer once the configuration's general list is parsed
    /// (the tiers are parsed after it).
    /// </summary>
    public void SetupEndlessInfiniteMatches()
    {
        // When tiers are not parsed yet, both endless flags are left as they were.
        if (ConfigurationManager.Instance == null || ConfigurationManager.Instance.tiersData == null)
        {
            return;
        }
        ConfigurationManager.Instance.ParseEndlessInfiniteMatchesForCareer(out endlessInfiniteMatchesEnabled, out endlessInfiniteMatchesProductId);
    }

    public bool HasChapterData(int chapterId)
    {
        return chapters.ContainsKey(chapterId);
    }

    public CareerChapterData GetChapterData(int chapterId)
    {
        CareerChapterData chapter;
        chapters.TryGetValue(chapterId, out chapter);
        return chapter;
    }

    public CareerChapterUiData GetChapterUIData(int chapterId)
    {
        CareerChapterUiData chapter;
        chaptersUi.TryGetValue(chapterId, out chapter);
        return chapter;
    }

    public bool HasStageData(int stageId)
    {
        return stages.ContainsKey(stageId);
    }

    public CareerStageData GetStageData(int stageId)
    {
        CareerStageData stage;
        stages.TryGetValue(stageId, out stage);
        return stage;
    }

    /// <summary>
    /// The stage after this one in its chapter, else the first stage of the next chapter; null at
    /// the end of the career.
    /// </summary>
    public CareerStageData GetNextStage(CareerStageData stage)
    {
        if (stage == null)
        {
            return null;
        }
        CareerChapterData chapter = GetChapterData(stage.chapterID);
        // positionInChapter is used as the index into the chapter's stage list.
        if (chapter != null && stage.positionInChapter + 1 < chapter.stages.Count)
        {
            return chapter.stages[stage.positionInChapter + 1];
        }
        CareerChapterData nextChapter = null;
        // The next chapter is the one with the smallest ID above this one that has stages; empty
        // chapters are skipped. Example: from the last stage of chapter 2, with chapter 3 empty
        // and chapter 4 filled, the result is chapter 4's first stage.
        foreach (CareerChapterData candidate in chapters.Values)
        {
            if (candidate.ID > stage.chapterID && candidate.stages.Count > 0 && (nextChapter == null || candidate.ID < nextChapter.ID))
            {
                nextChapter = candidate;
            }
        }
        return nextChapter != null ? nextChapter.stages[0] : null;
    }

    public CareerPrizeData GetPrizeData(string prizeId)
    {
        CareerPrizeData prize;
        // The null check matters because Dictionary.TryGetValue throws on a null key.
        if (prizeId != null && prizes.TryGetValue(prizeId, out prize))
        {
            return prize;
        }
        return null;
    }

    public int GetCareerMaxChapterID()
    {
        // Gives 0 when there are no chapters or when every ID is 0 or below.
        int max = 0;
        foreach (int id in chapters.Keys)
        {
            if (id > max)
            {
                max = id;
            }
        }
        return max;
    }

    public int GetCurrentStageId()
    {
        return currentStageId;
    }

    public int GetPlayerStars()
    {
        int stars = 0;
        foreach (CareerStageData stage in stages.Values)
        {
            stars += stage.stars;
        }
        return stars;
    }

    public int MaxHealth
    {
        // The built-in default applies until the configuration reports its data ready.
        get { return ConfigurationManager.Instance != null && ConfigurationManager.Instance.dataReady ? ConfigurationManager.Instance.GetGeneralParameter("careerMaxLifes", DEFAULT_MAX_HEALTH) : DEFAULT_MAX_HEALTH; }
    }

    private float SecondsPerLife
    {
        get { return ConfigurationManager.Instance != null && ConfigurationManager.Instance.dataReady ? ConfigurationManager.Instance.GetGeneralParameter("careerSecondsPerLife", DEFAULT_SECONDS_PER_LIFE) : DEFAULT_SECONDS_PER_LIFE; }
    }

    /// <summary>Lives left, refilled one per SecondsPerLife up to MaxHealth.</summary>
    public int Health
    {
        get
        {
            // Reading refills first, so the value returned is current.
            RefillHealth();
            return health;
        }
        set
        {
            // Setting clamps to 0..MaxHealth and restarts the refill clock, dropping any partial
            // time toward the next life.
            health = Mathf.Clamp(value, 0, MaxHealth);
            healthTimestamp = Time.realtimeSinceStartup;
        }
    }

    public float TimeToFullLifes()
    {
        RefillHealth();
        int missing = MaxHealth - health;
        if (missing <= 0)
        {
            return 0f;
        }
        float elapsed = Time.realtimeSinceStartup - healthTimestamp;
        // Example: 5 max, 3 left, 1800 s per life and 600 s since the timestamp give 2 × 1800 −
        // 600 = 3000 s.
        return missing * SecondsPerLife - elapsed;
    }

    private void RefillHealth()
    {
        int max = MaxHealth;
        if (health >= max)
        {
            // At full health the clock follows now, so a life lost later starts a full refill
            // period instead of crediting the time spent full.
            healthTimestamp = Time.realtimeSinceStartup;
            return;
        }
        // At least one second per life, which keeps the division defined for a zero or negative
        // setting.
        float perLife = Mathf.Max(1f, SecondsPerLife);
        // Example: 4000 s elapsed at 1800 s per life gives 2 lives, and the timestamp moves 3600 s
        // so the remaining 400 s count toward the next one.
        int refilled = Mathf.FloorToInt((Time.realtimeSinceStartup - healthTimestamp) / perLife);
        if (refilled > 0)
        {
            health = Mathf.Min(max, health + refilled);
            healthTimestamp += refilled * perLife;
        }
    }

    /// <summary>A lost match costs a life unless infinite matches are on.</summary>
    public void UpdateCareerDataAfterMatch(bool won)
    {
        if (!won && !IsInfiniteMatchesActive())
        {
            // Refills first so health is current. When that leaves health full, the clock restarts
            // now, so the lost life needs a full SecondsPerLife to return.
            RefillHealth();
            if (health >= MaxHealth)
            {
                healthTimestamp = Time.realtimeSinceStartup;
            }
            health = Mathf.Max(0, health - 1);
        }
    }

    public void StartInfiniteMatches(float durationSeconds)
    {
        // Restarts the window from now, replacing any window already running.
        infiniteMatchesStart = Time.realtimeSinceStartup;
        infiniteMatchesDuration = durationSeconds;
    }

    public bool IsInfiniteMatchesActive()
    {
        // Example: a window started at 100 s with a 600 s duration stays active until real time
        // 700 s.
        return IsEndlessInfiniteMatchesActive() || (infiniteMatchesStart >= 0f && CareerInfiniteMatchesElapsedTime() < infiniteMatchesDuration);
    }

    public float CareerInfiniteMatchesElapsedTime()
    {
        // Gives 0 when no window was started.
        return infiniteMatchesStart < 0f ? 0f : Time.realtimeSinceStartup - infiniteMatchesStart;
    }

    public bool IsEndlessInfiniteMatchesActive()
    {
        return endlessInfiniteMatchesEnabled && endlessInfiniteMatchesActive;
    }

    public void SetEndlessInfiniteMatchesOwned(bool owned)
    {
        // Ownership alone is not enough; the configuration must also enable the offer.
        endlessInfiniteMatchesActive = owned;
    }

    public bool IsEndlessInfiniteMatchesProductId(int productId)
    {
        // False whenever the offer is disabled, even for a matching id.
        return endlessInfiniteMatchesEnabled && productId == endlessInfiniteMatchesProductId;
    }
}
