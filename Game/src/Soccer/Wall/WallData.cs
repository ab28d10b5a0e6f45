/*
 * Holds the settings for one showing of the wall. WallManager.ShowWall(WallData) reads its
 * position, configuration count, isMoving, speed and displacement.
 */
using System.Collections.Generic;

namespace Soccer.Wall
{
    public class WallData
    {
        public double spawnTime;
        public WallManager.WallPosition position;
        public List<int> configuration = new List<int>();
        public float speed;
        public float displacement;
        public bool isMoving;
        public bool allowDelimiters = true;
    }
}
