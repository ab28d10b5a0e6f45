using UnityEngine;
using Soccer;

// The crossbar challenge: hit the crossbar a number of times (within the time limit, if any).
// Counts the shots and the crossbar hits, each a point of the in-game page's score; off challenge it
// counts nothing.
public class CrossbarChallengeManager : Manager<CrossbarChallengeManager>
{
    public Transform goalCenter;
    // How strongly shots near the bar are pulled onto it, per accuracy point.
    public float autoAimPerAccuracy = 0.04f;

    MiniGameData.CrossbarChallengeConfig config = new MiniGameData.CrossbarChallengeConfig();
    bool ongoing;
    bool shotHitBar;

    public int Shots { get; private set; }
    public int Hits { get; private set; }
    public bool Completed { get { return Hits >= config.hitsToComplete; } }

    Transform Goal
    {
        get
        {
            if (goalCenter != null)
                return goalCenter;
            GameplayManager manager = Manager<GameplayManager>.Get();
            return manager != null && manager.GetStateData() != null ? manager.GetStateData().goalCenter : null;
        }
    }

    public void Configure(MiniGameData.CrossbarChallengeConfig config)
    {
        this.config = config ?? new MiniGameData.CrossbarChallengeConfig();
    }

    public void StartChallenge()
    {
        ongoing = true;
        Shots = Hits = 0;
    }

    public bool ChallengeOngoing()
    {
        return ongoing;
    }

    public void EndChallenge()
    {
        ongoing = false;
    }

    public void OnShotStart()
    {
        if (!ongoing)
            return;
        ++Shots;
        shotHitBar = false;
    }

    public void OnFlyingTimeEnded()
    {
    }

    public void OnShotEnd()
    {
        if (ongoing && Completed)
            EndChallenge();
    }

    // A contact of the ball: true (and counted once per shot) when it is on the crossbar.
    public bool EvaluateHit(Vector3 ballPosition, Vector3 point, Vector3 normal, Vector3 velocity, Collider other)
    {
        if (!ongoing || shotHitBar || !IsOnCrossbar(point))
            return false;
        shotHitBar = true;
        ++Hits;
        UIRoot.Instance.IngamePage.PlayerHits = Hits;
        UIRoot.Instance.IngamePage.UpdateTexts();
        return true;
    }

    bool IsOnCrossbar(Vector3 point)
    {
        Transform goal = Goal;
        Vector3 local = goal != null ? goal.InverseTransformPoint(point) : point;
        return Mathf.Abs(local.x) <= Soccer.Soccer.goalWidth * 0.5f + config.hitTolerance
            && Mathf.Abs(local.y - Soccer.Soccer.goalHeight) <= config.hitTolerance + Soccer.Soccer.ballRadius
            && Mathf.Abs(local.z) <= 0.5f;
    }

    // Pulls a shot aimed close under or over the bar onto it; better accuracy pulls harder.
    public Vector3 GetAutoAimOffset(Vector3 finalTarget, int accuracy, float arrivalMatchTime)
    {
        if (!ongoing)
            return Vector3.zero;
        Transform goal = Goal;
        float barY = (goal != null ? goal.position.y : 0f) + Soccer.Soccer.goalHeight;
        float dy = barY - finalTarget.y;
        if (Mathf.Abs(dy) > 0.6f)
            return Vector3.zero;
        return Vector3.up * dy * Mathf.Clamp01(autoAimPerAccuracy * accuracy);
    }
}
