using System;
using System.Collections.Generic;
using System.Reflection;
using Soccer;
using Soccer.Ball;
using Soccer.Cameras;
using UnityEngine;

/// <summary>The boot scene with its match stage (the goal at the origin facing +z, kick-off spots at z 18/23/28),
/// and a practice turn of the shooting race played on it with the mouse.</summary>
public class MatchScene
{
    public GameplayManager Gameplay;
    public GameplayManager.StateData Data;

    public MatchScene(string server = null, string configHost = null)
    {
        BootScene.Build(configHost, server);
        if (!EngineLoop.RunUntil(() => ConfigurationManager.Instance != null && ConfigurationManager.Instance.dataReady, 300))
            throw new InvalidOperationException("The bundled configuration did not load.");
        var config = ConfigurationManager.Instance;
        Gameplay = Manager<GameplayManager>.Get();
        Data = Gameplay.GetStateData();
        Gameplay.shooterModeMats = new[] { new Material { name = "GoalShooter" }, new Material { name = "NetShooter" } };
        Gameplay.goalKeeperModeMats = new[] { new Material { name = "GoalKeeper" }, new Material { name = "NetKeeper" } };
    }

    /// <summary>A practice turn of the shooting race with the striker at its spot and the ball at its feet.</summary>
    public void PrepareShot()
    {
        Data.matchTime = new SStopwatch();
        Data.matchTime.Start();
        Data.isPractice = true;
        Data.gameType = GameplayManager.GameType.Targets;
        Data.playerShots.ballAccuracy = 10;
        Data.targetsManager.OnStartGame(Data);
        Data.targetsManager.cleanAllTarget();
        Data.targetsManager.DisableSpawnLogic();
        Data.playerShots.OnStartGame(Data);
        Data.playerShots.PrepareNewShot(Data);
        Data.playerShots.striker.position = Data.playerShots.startPosition;
        Data.ballPhysics.gameObject.SetActive(true);
        Data.ballPhysics.OnStartGame(Data);
        Data.ballPhysics.goalPlane = Data.playerShots.goalPlane;
        Data.ballPhysics.goalArea = Data.playerShots.goalArea;
        Data.ballPhysics.SetPosition(Data.playerShots.startPosition + Vector3.up * 0.126f);
        Data.cameraManager.SetState(CamStates.PrepareStriker);
        Gameplay.gameStarted = true;
        EngineLoop.Frame();
        Data.playerInputs.EnableInputs();
    }

    /// <summary>Swipes with the mouse from the ball up the screen by (dx, dy) pixels over six frames.</summary>
    public void Swipe(float dx, float dy)
    {
        Vector2 start = Data.cameraManager.cam.WorldToScreenPoint(Data.ballPhysics.transform.position);
        Input.mousePosition = start;
        Input.SetMouseButton(0, true);
        EngineLoop.Frame();
        for (int i = 1; i <= 6; i++)
        {
            Input.mousePosition = start + new Vector2(dx, dy) * (i / 6f);
            EngineLoop.Frame();
        }
        Input.SetMouseButton(0, false);
        EngineLoop.Frame();
    }

    /// <summary>Runs the frames of the shot the swipe started until the ball scores or goes out.</summary>
    public BallPhysics Shoot()
    {
        EngineLoop.RunUntil(() => Data.ballPhysics.isGoal || Data.ballPhysics.isOut, 200);
        return Data.ballPhysics;
    }
}
