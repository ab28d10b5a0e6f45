/*
 * Keeps two lists of targets. targets holds every object created here, which cleanAllTarget
 * destroys. active holds the ones still hittable. They come either from the manager's own seeded
 * spawning on random free grid cells, or from the server through UpdateState, which turns that
 * spawning off. UpdateTargets runs each frame: it tops up targets between shots and moves the
 * moving ones. All three ball tests end in RegisterHit, which marks the target, drops it from
 * active and fills the TargetHit. OnStartGame must come before spawning.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soccer.Targets
{
    // Keeps the targets hung in the goal mouth: places the ones the server sends, moves the moving
    // ones, and tells the ball which target and ring it went through.
    public class TargetsManager : Manager<TargetsManager>
    {
        public Transform goalCenter;
        // Optional: a target object to copy. Without it, targets are built at run time.
        public GameObject targetPrefab;
        public float defaultSpeed = 0.15f;
        // How far from a target's centre, in metres, the auto aim starts pulling the shot.
        public float autoAimRadius = 0.9f;
        // Targets kept in the goal by the manager's own spawning (practice, minigames, bot
        // matches without server targets).
        public int targetCount = 3;
        // The goal's grid of target places, in goal units (see PlaceableTargetBase).
        public float[] gridColumns = { -0.4f, -0.2f, 0f, 0.2f, 0.4f };
        public float[] gridRows = { 0.3f, 0.72f };

        public int lastTargetHit = -1;
        public TargetHit lastTargetHitData = new TargetHit { id = -1 };
        public float currentTargetWindowTime;

        readonly List<TargetBase> targets = new List<TargetBase>();
        readonly List<TargetBase> active = new List<TargetBase>();
        GameplayManager.StateData data;
        bool spawnLogicEnabled;
        System.Random random = new System.Random();
        int nextId;

        public bool AllTargetsAreInitialized { get; private set; } = true;

        public bool SpawnLogicEnabled { get { return spawnLogicEnabled; } }

        public void OnStartGame(GameplayManager.StateData data)
        {
            this.data = data;
            if (data != null && data.goalCenter != null)
                goalCenter = data.goalCenter;
            spawnLogicEnabled = true;
            currentTargetWindowTime = Soccer.targetWindowTime;
            lastTargetHit = -1;
            lastTargetHitData = new TargetHit { id = -1 };
            // Seeding from the state makes the same randomSeed give the same sequence of spawn
            // cells.
            random = new System.Random(data != null ? data.randomSeed : 0);
            nextId = 0;
            // The old targets are removed first, so that their grid cells do not block new spawns.
            cleanAllTarget();
            SpawnMissingTargets();
        }

        // Fills the goal up to targetCount targets on free grid places.
        public void SpawnMissingTargets()
        {
            if (!spawnLogicEnabled || goalCenter == null)
                return;
            bool spawned = false;
            int cells = gridColumns.Length * gridRows.Length;
            // Cells are picked at random, so a free cell can be missed. The cap of cells × 4 tries
            // (40 with the default 5×2 grid) ends the loop even when the grid is full.
            for (int tries = 0; active.Count < targetCount && tries < cells * 4; ++tries)
            {
                int cell = random.Next(cells);
                // Only placeable targets carry a gridIndex, so other target kinds never block a
                // cell.
                if (active.Exists(t => t is PlaceableTargetBase && ((PlaceableTargetBase)t).gridIndex == cell))
                    continue;
                Vector2 start = GridPosition(cell);
                Vector2 end = start;
                if (data != null && data.useMovingTargets)
                    end = GridPosition((cell + 1) % cells);
                float spawnTime = Manager<GameplayManager>.Get() != null ? Manager<GameplayManager>.Get().GetMatchTime() : 0f;
                TargetBase target = AddTarget(nextId++, TargetType.Blue, start, end, spawnTime);
                ((PlaceableTargetBase)target).gridIndex = cell;
                spawned = true;
            }
            // The minigames change their wind with each new target.
            if (spawned && data != null && data.gameType == GameplayManager.GameType.MiniGame && data.miniGameData != null && Manager<GameplayManager>.Get() != null)
                Manager<GameplayManager>.Get().OnSpawnTargets();
        }

        public Vector2 GridPosition(int cell)
        {
            int columns = gridColumns.Length;
            // Cells are numbered row by row. With 5 columns, cell 7 is row 1 and column 2, which
            // gives (0, 0.72). A cell past the grid is clamped to the last row.
            int row = Mathf.Clamp(cell / columns, 0, gridRows.Length - 1);
            return new Vector2(gridColumns[cell % columns], gridRows[row]);
        }

        public void OnQuitGame()
        {
            cleanAllTarget();
            data = null;
            spawnLogicEnabled = false;
        }

        public void DisableSpawnLogic()
        {
            spawnLogicEnabled = false;
        }

        public void EnableSpawnLogic()
        {
            spawnLogicEnabled = true;
        }

        public List<TargetBase> GetActiveTargets()
        {
            return active;
        }

        /// <summary>
        /// This destroys hidden targets too, and it empties both lists.
        /// </summary>
        public void cleanAllTarget()
        {
            foreach (TargetBase target in targets)
            {
                if (target != null)
                    Destroy(target.gameObject);
            }
            targets.Clear();
            active.Clear();
        }

        public void freeAllTarget(bool destroy)
        {
            if (destroy)
            {
                cleanAllTarget();
                return;
            }
            // Without destroy, targets are only hidden. They stay in targets, so a later
            // cleanAllTarget still destroys them.
            foreach (TargetBase target in targets)
            {
                if (target != null)
                    target.gameObject.SetActive(false);
            }
            active.Clear();
        }

        // Places the targets of the server's turn state, replacing the ones there were. From then
        // on the server decides the targets, not the manager's own spawning.
        public void UpdateState(List<global::soccer.target> state)
        {
            spawnLogicEnabled = false;
            // The flag stays false while the old targets are removed and the new ones are built.
            AllTargetsAreInitialized = false;
            cleanAllTarget();
            if (state != null)
            {
                foreach (global::soccer.target t in state)
                    AddTarget(t);
            }
            AllTargetsAreInitialized = true;
        }

        public TargetBase AddTarget(global::soccer.target t)
        {
            Vector2 start = t.pos != null ? new Vector2((float)t.pos.x, (float)t.pos.y) : Vector2.zero;
            Vector2 end = t.end_pos != null ? new Vector2((float)t.end_pos.x, (float)t.end_pos.y) : start;
            // The server's grid_idx becomes both the id and the gridIndex. The type is cast by
            // number.
            return AddTarget(t.grid_idx, (TargetType)(int)t.type, start, end, (float)t.spawn_time);
        }

        public TargetBase AddTarget(int id, TargetType type, Vector2 start, Vector2 end, float spawnTime)
        {
            GameObject go;
            if (targetPrefab != null)
            {
                go = Instantiate(targetPrefab);
            }
            else
            {
                go = new GameObject("Target" + id);
                // Without a prefab, a bare object gets a Bullseye and a trigger box, so the ball's
                // trigger tests can find it.
                go.AddComponent<Bullseye>();
                BoxCollider box = go.AddComponent<BoxCollider>();
                box.isTrigger = true;
            }
            go.tag = "Target";
            go.transform.SetParent(transform, true);

            Bullseye target = go.GetComponent<Bullseye>();
            // A prefab may lack a Bullseye, in which case one is added.
            if (target == null)
                target = go.AddComponent<Bullseye>();
            BoxCollider collider = go.GetComponent<BoxCollider>();
            if (collider != null)
                collider.size = new Vector3(target.outerRadius * 2f, target.outerRadius * 2f, 0.05f);

            target.id = id;
            target.gridIndex = id;
            target.targetType = type;
            // A target whose start and end are equal gets speed 0, so IsMoving is false and it
            // never moves.
            target.speed = start == end ? 0f : defaultSpeed;
            target.Place(goalCenter, start, end, spawnTime);
            targets.Add(target);
            active.Add(target);
            return target;
        }

        public void UpdateTargets(GameplayManager.StateData data)
        {
            // The manager only tops up while ball physics is disabled, so no target appears while
            // a shot is in flight.
            if (spawnLogicEnabled && active.Count < targetCount && data != null && data.ballPhysics != null && !data.ballPhysics.physicsEnabled)
                SpawnMissingTargets();

            // Without a GameplayManager, movement follows Unity's Time.time instead of match time.
            float matchTime = Manager<GameplayManager>.Get() != null ? Manager<GameplayManager>.Get().GetMatchTime() : Time.time;
            foreach (TargetBase target in active)
            {
                MovableTargetBase movable = target as MovableTargetBase;
                if (movable != null)
                    movable.UpdatePosition(matchTime);
            }
        }

        public void OnPlayerPositionChanged()
        {
            foreach (TargetBase target in active)
            {
                if (target != null && goalCenter != null)
                    target.transform.rotation = Quaternion.LookRotation(goalCenter.forward, Vector3.up);
            }
        }

        // The ball's sweep met a target's collider: decides the ring it went through.
        public bool OnTargetTrigger(int playerId, Collider other, Vector3 point, Vector3 velocity, ref TargetHit hit, Type targetKind)
        {
            if (other == null)
                return false;
            // The collider may sit on a child of the target, so the parents are searched too.
            TargetBase target = other.GetComponent<TargetBase>() ?? other.GetComponentInParent<TargetBase>();
            // Hit or inactive targets are ignored, so one target cannot be counted twice.
            if (target == null || target.IsHit || !active.Contains(target))
                return false;
            // A null targetKind accepts any kind of target.
            if (targetKind != null && !targetKind.IsInstanceOfType(target))
                return false;

            TargetPart part;
            // When GetPart reports no part for the point, nothing is registered and the trigger is
            // not counted.
            if (!target.GetPart(point, Soccer.ballRadius, out part))
                return false;

            RegisterHit(playerId, target, part, point, ref hit);
            return true;
        }

        // Angled targets count any contact as an Outer hit.
        public bool OnAngleTargetTrigger(int playerId, Collider other, Vector3 point, Vector3 velocity, ref TargetHit hit)
        {
            if (other == null)
                return false;
            TargetBase target = other.GetComponent<TargetBase>() ?? other.GetComponentInParent<TargetBase>();
            if (target == null || target.IsHit || !active.Contains(target))
                return false;
            TargetPart part;
            if (!target.GetPart(point, Soccer.ballRadius, out part))
                part = TargetPart.Outer;
            RegisterHit(playerId, target, part, point, ref hit);
            return true;
        }

        // Tests the ball's step from 'from' to 'to' against the targets' discs.
        public bool SphereCast(int playerId, Vector3 from, Vector3 to, Vector3 velocity, ref TargetHit hit)
        {
            foreach (TargetBase target in active)
            {
                if (target == null || target.IsHit)
                    continue;
                // Each target is treated as a disc in the plane through its Center, facing along
                // its Normal.
                Plane plane = new Plane(target.Normal, target.Center);
                float a = plane.GetDistanceToPoint(from);
                float b = plane.GetDistanceToPoint(to);
                // The step is skipped when both ends are more than a ball radius away on the same
                // side, because the ball never reaches the plane.
                if ((a > Soccer.ballRadius && b > Soccer.ballRadius) || (a < -Soccer.ballRadius && b < -Soccer.ballRadius))
                    continue;
                // t is the fraction of the step where the signed distance crosses zero. For
                // example, a = 0.3 and b = -0.1 give 0.75. A step parallel to the plane uses from,
                // and a step that stays within the radius on one side is clamped to an end.
                float t = Mathf.Abs(a - b) > 1e-6f ? Mathf.Clamp01(a / (a - b)) : 0f;
                Vector3 point = Vector3.Lerp(from, to, t);
                TargetPart part;
                if (target.GetPart(point, Soccer.ballRadius, out part))
                {
                    RegisterHit(playerId, target, part, point, ref hit);
                    // Returning right away is required. RegisterHit removes the target from
                    // active, the list being looped over, and continuing the loop would throw. It
                    // also means only one target counts per step.
                    return true;
                }
            }
            return false;
        }

        // Pulls a shot aimed near a target towards the target's centre where it will be when the
        // ball arrives; better accuracy pulls harder.
        public Vector3 GetAutoAimOffset(Vector3 finalTarget, int accuracy, float arrivalMatchTime)
        {
            TargetBase best = null;
            Vector3 bestPosition = Vector3.zero;
            // Starting at autoAimRadius means only targets nearer than that radius are considered,
            // and the nearest of them wins.
            float bestDistance = autoAimRadius;
            foreach (TargetBase target in active)
            {
                if (target == null || target.IsHit)
                    continue;
                Vector3 position = target.GetFutureWorldPosition(arrivalMatchTime);
                float distance = Vector3.Distance(position, finalTarget);
                if (distance < bestDistance)
                {
                    best = target;
                    bestDistance = distance;
                    bestPosition = position;
                }
            }
            if (best == null)
                return Vector3.zero;
            // For example, accuracy 5 gives 0.5, and a distance of 0.45 out of 0.9 gives 0.5, so
            // the offset closes a quarter of the gap. Accuracy of 10 or more counts fully, and a
            // target at the radius edge gets no pull.
            float strength = Mathf.Clamp01(0.1f * accuracy) * (1f - bestDistance / autoAimRadius);
            return (bestPosition - finalTarget) * strength;
        }

        void RegisterHit(int playerId, TargetBase target, TargetPart part, Vector3 point, ref TargetHit hit)
        {
            target.OnHit(playerId);
            // Once removed, the target is skipped by every later hit test, auto-aim search and
            // movement update, and SpawnMissingTargets can fill its place.
            active.Remove(target);
            hit.id = target.id;
            hit.part = part;
            hit.target = target;
            hit.point = point;
            hit.playerId = playerId;
            // movingTarget records whether the target was moving when it was struck.
            hit.movingTarget = target.IsMoving;
        }
    }
}
