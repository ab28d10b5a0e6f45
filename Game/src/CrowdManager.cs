/*
 * Tracks how many crowd reactions each side has earned, and plays a matching sound and animator
 * trigger for each match event. OnGameStarted resets both counts and starts the ambient sound, so
 * the counts cover one game only.
 */
using UnityEngine;

// The crowd's reactions to the match: cheers for goals and target hits, a groan for the
// opponent's.
public class CrowdManager : Manager<CrowdManager>
{
    public Animator crowdAnimator;

    public int PlayerCheers { get; private set; }
    public int OpponentCheers { get; private set; }

    /// <summary>
    /// The sound and the trigger are each skipped when their target is missing, while the callers
    /// still update the counts.
    /// </summary>
    void Cheer(string sound, string trigger)
    {
        if (GameAudioManager.Instance != null)
            GameAudioManager.Instance.PlaySound(sound);
        if (crowdAnimator != null)
            crowdAnimator.SetTrigger(trigger);
    }

    public void OnGameStarted()
    {
        PlayerCheers = OpponentCheers = 0;
        if (GameAudioManager.Instance != null)
            GameAudioManager.Instance.PlaySound("crowd_ambient", true);
    }

    public void OnPlayerScored()
    {
        ++PlayerCheers;
        Cheer("crowd_goal", "Cheer");
    }

    public void OnOpponentScored()
    {
        ++OpponentCheers;
        Cheer("crowd_goal_opponent", "Groan");
    }

    public void OnPlayerHitTarget(bool inner)
    {
        ++PlayerCheers;
        Cheer(inner ? "crowd_target_inner" : "crowd_target", "Cheer");
    }

    public void OnOpponentHitTarget(bool inner)
    {
        ++OpponentCheers;
        Cheer(inner ? "crowd_target_opponent_inner" : "crowd_target_opponent", "Groan");
    }
}
