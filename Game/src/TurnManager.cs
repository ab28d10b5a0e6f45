/*
 * Holds the opponent's details and times a turn against MatchDuration using Time.time, which
 * follows Time.timeScale; a negative start time means no turn is running.
 */
using UnityEngine;

public class TurnManager : MonoBehaviour
{
    public enum TurnSwapLogic
    {
        Alternate,
        OnlyPlayer,
        OnScore
    }

    public static TurnManager Instance { get; private set; }

    public string OpponentId = string.Empty;
    public string OpponentName = string.Empty;
    public int OpponentLevel;
    public int VisibleOpponentLevel;
    public Sprite OpponentAvatarSprite;
    public float MatchDuration;
    public TurnSwapLogic SwapLogic = TurnSwapLogic.Alternate;

    private int opponentClientVersion;
    private float turnStartTime = -1f;

    public int OpponentClientVersion
    {
        get { return opponentClientVersion; }
    }

    public float RemainingTime
    {
        get
        {
            // Before a turn starts, the full MatchDuration is left. For example, duration 60,
            // started at 10 and now 25 gives 45, and the result never goes below 0.
            if (turnStartTime < 0f)
            {
                return MatchDuration;
            }
            return Mathf.Max(0f, MatchDuration - (Time.time - turnStartTime));
        }
    }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        // Clears the static only if it still points here, so destroying an older instance doesn't
        // unset a newer one.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void SetOpponentClientVersion(string version)
    {
        int parsed;
        // Anything that isn't a plain integer, such as null or "1.2", becomes 0.
        opponentClientVersion = int.TryParse(version, out parsed) ? parsed : 0;
    }

    public void ResetTurnTimer()
    {
        turnStartTime = Time.time;
    }

    public bool IsTurnStarted()
    {
        return turnStartTime >= 0f;
    }

    public void ResetTurn()
    {
        turnStartTime = -1f;
    }
}
