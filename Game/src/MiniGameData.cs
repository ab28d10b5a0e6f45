using System;
using Soccer;

// The rules of a minigame (or career stage) match: its kind, the limits (time, lives), the score
// to complete it and the extras it plays with (fire ring, wind, wall, red-blue balls, crossbar).
[Serializable]
public class MiniGameData
{
    [Serializable]
    public class FireRingConfig
    {
        public bool moving;
        public float displacementMin = 0.5f;
        public float displacementMax = 1.5f;
        public float speedMin = 0.5f;
        public float speedMax = 1.5f;
    }

    [Serializable]
    public class WindConfig
    {
        public float accelerationMin = 0.5f;
        public float accelerationMax = 2f;
    }

    [Serializable]
    public class WallConfig
    {
        public bool moving;
    }

    [Serializable]
    public class RedBlueConfig
    {
        public bool useRedBlue;
        // Chance, 0 to 1, that the keeper's correct ball is the blue one.
        public float blueChance = 0.5f;
        public int shotCount;
    }

    [Serializable]
    public class CrossbarChallengeConfig
    {
        public int hitsToComplete = 3;
        public float timeLimit;
        // Metres from the crossbar that still count as a hit.
        public float hitTolerance = 0.15f;
    }

    public GameplayManager.MiniGameType minigameType = GameplayManager.MiniGameType.Default;

    public bool useTimeLimit;
    public float timeLimit;
    public float timeRemaining;
    public float timeOffset;

    public bool useLifesLimit;
    public int lifesLimit;
    public int lifesRemaining;

    public int completeScore;
    public int previousCompleteScore;

    public bool useFireRing;
    public FireRingConfig fireRingConfig = new FireRingConfig();
    public bool useWind;
    public WindConfig windConfig = new WindConfig();
    public bool useWall;
    public WallConfig wallConfig = new WallConfig();
    public bool useMovingTargets;
    public bool useWaves;
    public RedBlueConfig redBlueConfig = new RedBlueConfig();
    public CrossbarChallengeConfig crossbarChallengeConfig = new CrossbarChallengeConfig();

    public void ResetCounters(float matchTime)
    {
        timeOffset = matchTime;
        timeRemaining = timeLimit;
        lifesRemaining = lifesLimit;
    }
}
