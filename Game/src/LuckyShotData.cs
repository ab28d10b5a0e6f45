/*
 * Holds the settings of one lucky shot: wind strength and side, target coordinates, shot distance
 * and position, wall movement and layout, ring radii, stadium and a minimum client version. Being
 * a struct it is copied on assignment, though its list and array are shared.
 */
using System.Collections.Generic;

public struct LuckyShotData
{
    public enum WindDirection
    {
        LeftToRight,
        RightToLeft
    }

    public int id;
    public float windPower;
    public WindDirection windDirection;
    public float targetPosX;
    public float targetPosY;
    public Soccer.Player.PlayerShots.Distance distance;
    public Soccer.Player.PlayerShots.PositioningType position;
    public float wallSpeed;
    public float wallDisplacement;
    public List<int> wallConfiguration;
    public Soccer.WallManager.WallPosition wallPosition;
    public int clientMinVersion;
    public float[] radiuses;
    public int stadiumId;
}
