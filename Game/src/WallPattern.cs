using System;

// Which turns of a match show the free-kick wall: turnsWithWall turns with it, then
// turnsWithoutWall without, over and over.
[Serializable]
public class WallPattern
{
    public int turnsWithWall;
    public int turnsWithoutWall;

    public WallPattern(int turnsWithWall, int turnsWithoutWall)
    {
        this.turnsWithWall = Math.Max(0, turnsWithWall);
        this.turnsWithoutWall = Math.Max(0, turnsWithoutWall);
    }

    public bool IsWallTurn(int turn)
    {
        int cycle = turnsWithWall + turnsWithoutWall;
        if (cycle == 0)
            return false;
        return turn % cycle < turnsWithWall;
    }
}
