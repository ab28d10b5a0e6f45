using UnityEngine;
using Soccer;
using Soccer.Player;

// The match's cast in the stage: the two strikers and the two goalkeepers, and where each striker
// kicks from.
public class LevelManager : Manager<LevelManager>
{
    public GameObject PlayerStriker;
    public GameObject OpponentStriker;
    public GameObject PlayerGoalkeeper;
    public GameObject OpponentGoalkeeper;

    PlayerShots Shots(GameManager.PlayerRole role)
    {
        GameplayManager manager = Manager<GameplayManager>.Get();
        if (manager == null || manager.GetStateData() == null)
            return null;
        return role == GameManager.PlayerRole.Opponent ? manager.GetStateData().otherPlayerShots : manager.GetStateData().playerShots;
    }

    // Index of the kick-off spot the striker of the role stands on, -1 when none.
    public int GetCurrentLateralIndex(GameManager.PlayerRole role)
    {
        PlayerShots shots = Shots(role);
        return shots != null && shots.ShotStartPosition != null ? shots.ShotStartPosition.index : -1;
    }

    public PlayerShots.Distance CurrentDistanceType(GameManager.PlayerRole role)
    {
        PlayerShots shots = Shots(role);
        return shots != null ? shots.GetCurrentDistance() : PlayerShots.Distance.Near;
    }

    // Puts both strikers back on their kick-off spots.
    public void ResetPositions()
    {
        GameplayManager manager = Manager<GameplayManager>.Get();
        if (manager == null || manager.GetStateData() == null)
            return;
        GameplayManager.StateData data = manager.GetStateData();
        if (data.playerShots != null && data.playerShots.ShotStartPosition != null)
        {
            data.playerShots.PrepareNewShot(data);
            data.playerShots.PlaceStriker(true, data);
        }
        if (data.otherPlayerShots != null && data.otherPlayerShots.ShotStartPosition != null)
        {
            data.otherPlayerShots.PrepareNewShot(data);
            data.otherPlayerShots.PlaceStriker(false, data);
        }
    }
}
