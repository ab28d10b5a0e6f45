/*
 * Places and shows the defenders' wall between a shot start point and the goal. It keeps one wall
 * object whose children are box-collider players. Every public ShowWall overload funnels into the
 * private ShowWall, which computes the base position and facing, builds or hides the child
 * players, sets up sliding and hands the base to FreeKickWall.SetBase with the match time.
 * UpdateWalls then advances the wall while it is shown. OnStartGame or Setup stores the state data
 * that several overloads read. The random generator used for random positions is reseeded by
 * OnStartGame and ResetWallCountInGK, so the same seed repeats the same sequence of positions.
 */
using System.Collections.Generic;
using UnityEngine;
using Soccer.Wall;

namespace Soccer
{
    // The defenders' wall of a free kick: where it stands in front of the striker, how many
    // players it has and whether it slides.
    public class WallManager : Manager<WallManager>
    {
        public enum WallPosition
        {
            Left,
            Center,
            Right
        }

        public Transform goalCenter;
        // The wall object; its children are the wall's players.
        public Transform wallTransform;
        /// <summary>
        /// Moves the wall; when unassigned, EnsureWall finds it on wallTransform or adds it there.
        /// </summary>
        public FreeKickWall wall;
        public bool showWall;
        /// <summary>
        /// Distance from the shot start towards the goal, capped at half the start-to-goal
        /// distance: a start 12 units from the goal puts the wall at 6 rather than 9.15.
        /// </summary>
        public float distanceFromBall = 9.15f;
        /// <summary>
        /// Sideways offset, negative for Left and positive for Right, along the horizontal axis
        /// perpendicular to the goal direction.
        /// </summary>
        public float lateralStep = 0.9f;
        /// <summary>
        /// Used both as the collider width and as the spacing between players, so neighbouring
        /// colliders touch edge to edge.
        /// </summary>
        public float playerWidth = 0.55f;
        public float playerHeight = 1.85f;
        /// <summary>
        /// Player count used whenever no non-empty configuration is given.
        /// </summary>
        public int defaultPlayers = 4;

        /// <summary>
        /// Set* methods append to these lists and Reset* methods empty them; nothing else in this
        /// class reads them.
        /// </summary>
        readonly List<int[]> targetRaceConfigs = new List<int[]>();
        readonly List<int[]> freeKicksConfigs = new List<int[]>();
        /// <summary>
        /// Set by OnStartGame or Setup and may be null, so every reader checks it or falls back.
        /// </summary>
        GameplayManager.StateData data;
        System.Random random = new System.Random();
        /// <summary>
        /// Walls shown in goalkeeper mode since the last ResetWallCountInGK.
        /// </summary>
        int wallCountInGK;

        public List<int[]> TargetRaceConfigs { get { return targetRaceConfigs; } }
        public List<int[]> FreeKicksConfigs { get { return freeKicksConfigs; } }

        protected override void Awake()
        {
            base.Awake();
            EnsureWall();
        }

        /// <summary>
        /// Creates a child "Wall" object and a FreeKickWall component when they are not assigned.
        /// It runs in Awake, in Setup and before every show, so later code can use wallTransform
        /// and wall directly.
        /// </summary>
        void EnsureWall()
        {
            if (wallTransform == null)
            {
                var go = new GameObject("Wall");
                go.transform.SetParent(transform, false);
                wallTransform = go.transform;
            }
            if (wall == null)
                wall = wallTransform.GetComponent<FreeKickWall>() ?? wallTransform.gameObject.AddComponent<FreeKickWall>();
        }

        public void ResetWallConfigTargetRace()
        {
            targetRaceConfigs.Clear();
        }

        public void ResetWallConfigFreeKicks()
        {
            freeKicksConfigs.Clear();
        }

        public void SetWallConfigTargetRace(int[] config)
        {
            targetRaceConfigs.Add(config);
        }

        public void SetWallConfigFreeKicks(int[] config)
        {
            freeKicksConfigs.Add(config);
        }

        public void OnStartGame(GameplayManager.StateData data)
        {
            this.data = data;
            if (data != null && data.goalCenter != null)
                goalCenter = data.goalCenter;
            // Seeds from the state data so positions are reproducible; null data seeds with 0.
            random = new System.Random(data != null ? data.randomSeed : 0);
            HideWall();
        }

        public void Setup(GameplayManager.StateData data)
        {
            this.data = data;
            if (data != null && data.goalCenter != null)
                goalCenter = data.goalCenter;
            EnsureWall();
        }

        public void ResetWallCountInGK(int seed)
        {
            wallCountInGK = 0;
            random = new System.Random(seed);
        }

        public void ShowWallInGoalKeeper()
        {
            if (data == null || data.otherPlayerShots == null || data.otherPlayerShots.ShotStartPosition == null)
                return;
            ++wallCountInGK;
            // Next(0, 3) yields 0, 1 or 2, which casts to Left, Center or Right.
            ShowWall(data.otherPlayerShots.ShotStartPosition.transform, (WallPosition)random.Next(0, 3));
        }

        public void ShowWallForBotMpMatch()
        {
            if (data == null || data.otherPlayerShots == null || data.otherPlayerShots.ShotStartPosition == null)
                return;
            // Same placement as the goalkeeper case, but the wall is not counted.
            ShowWall(data.otherPlayerShots.ShotStartPosition.transform, (WallPosition)random.Next(0, 3));
        }

        // Shows the wall in front of the player's kick-off spot, at a random position.
        public void ShowWall()
        {
            Vector3 start = data != null && data.playerShots != null ? data.playerShots.startPosition : Vector3.zero;
            ShowWall(start, (WallPosition)random.Next(0, 3), defaultPlayers, data != null && data.useMovingWall, 0f, 0f);
        }

        public void ShowWall(Transform shotStart, WallPosition position)
        {
            ShowWall(shotStart != null ? shotStart.position : Vector3.zero, position, defaultPlayers, false, 0f, 0f);
        }

        public void ShowWall(WallData wallData)
        {
            // Falls back to GameplayManager's state data when none has been stored yet.
            Vector3 start = (data ?? Manager<GameplayManager>.Get().GetStateData()).playerShots.startPosition;
            // Only the number of configuration entries matters here: {1, 0, 1} gives three
            // players, while a null or empty list gives defaultPlayers.
            int players = wallData.configuration != null && wallData.configuration.Count > 0 ? wallData.configuration.Count : defaultPlayers;
            ShowWall(start, wallData.position, players, wallData.isMoving, wallData.speed, wallData.displacement);
        }

        void ShowWall(Vector3 start, WallPosition position, int players, bool moving, float speed, float displacement)
        {
            EnsureWall();
            Vector3 goal = goalCenter != null ? goalCenter.position : Vector3.zero;
            // Flattened to the ground plane so the wall stands upright even when the goal centre
            // is higher than the ball.
            Vector3 toGoal = goal - start;
            toGoal.y = 0f;
            // If start and goal are closer than 0.01, the direction would be zero and could not be
            // normalized, so Vector3.back is used instead.
            if (toGoal.sqrMagnitude < 1e-4f)
                toGoal = Vector3.back;
            Vector3 dir = toGoal.normalized;
            // Up × dir is the horizontal right-hand side; for dir (0,0,1) it is (1,0,0).
            Vector3 right = Vector3.Cross(Vector3.up, dir);
            float lateral = position == WallPosition.Left ? -lateralStep : position == WallPosition.Right ? lateralStep : 0f;

            // With the start at the origin, the goal at (0,0,20) and Right: min(9.15, 10) = 9.15
            // along z plus 0.9 along x gives (0.9, 0, 9.15).
            Vector3 basePosition = start + dir * Mathf.Min(distanceFromBall, toGoal.magnitude * 0.5f) + right * lateral;
            basePosition.y = goal.y;
            // Faces back towards the shot start.
            wallTransform.rotation = Quaternion.LookRotation(-dir, Vector3.up);
            BuildPlayers(players);

            wall.moving = moving;
            if (moving)
            {
                // Zero or negative values keep the component's current speed and displacement, so
                // overloads that pass 0 reuse what FreeKickWall already holds.
                wall.speed = speed > 0f ? speed : wall.speed;
                wall.displacement = displacement > 0f ? displacement : wall.displacement;
            }
            // Gives SetBase the same match clock that UpdateWalls later passes when a
            // GameplayManager exists; otherwise Time.time is used.
            float matchTime = Manager<GameplayManager>.Get() != null ? Manager<GameplayManager>.Get().GetMatchTime() : Time.time;
            wall.SetBase(basePosition, matchTime);
            wallTransform.gameObject.SetActive(true);
            showWall = true;
        }

        /// <summary>
        /// Reuses existing children and creates only the missing ones; extra children are
        /// deactivated rather than destroyed.
        /// </summary>
        void BuildPlayers(int players)
        {
            // A count of zero or less still builds one player.
            players = Mathf.Max(players, 1);
            // NameToLayer returns -1 when no "Wall" layer is defined; in that case the new objects
            // keep the default layer.
            int layer = LayerMask.NameToLayer("Wall");
            while (wallTransform.childCount < players)
            {
                var go = new GameObject("WallPlayer" + wallTransform.childCount);
                if (layer >= 0)
                    go.layer = layer;
                go.transform.SetParent(wallTransform, false);
                var box = go.AddComponent<BoxCollider>();
                box.size = new Vector3(playerWidth, playerHeight, 0.3f);
                // Lifts the box by half its height so its bottom sits at the child's origin.
                box.center = new Vector3(0f, playerHeight * 0.5f, 0f);
            }
            for (int i = 0; i < wallTransform.childCount; ++i)
            {
                Transform child = wallTransform.GetChild(i);
                bool used = i < players;
                child.gameObject.SetActive(used);
                if (used)
                    child.localPosition = new Vector3((i - (players - 1) * 0.5f) * playerWidth, 0f, 0f);
            }
        }

        public void HideWall()
        {
            // Clearing the flag also stops UpdateWalls from moving the hidden wall.
            showWall = false;
            if (wallTransform != null)
                wallTransform.gameObject.SetActive(false);
        }

        public void UpdateWalls(GameplayManager.StateData data)
        {
            if (!showWall || wall == null)
                return;
            // Only moves the wall while it is shown, passing the current match time.
            wall.UpdatePosition(Manager<GameplayManager>.Get().GetMatchTime());
        }
    }
}
