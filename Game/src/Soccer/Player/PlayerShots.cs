/*
 * Drives one shooter's side of a shot at goal: where the striker stands, which kick animation
 * plays, and the ShotData that the ball flight is built from. OnStartGame picks a distance and a
 * start node on a ring of ShootPosition objects. PrepareNewShot then derives the start point and
 * the field, ball and goal planes from that node, and PlaceStriker poses the striker there.
 * ComputeShotData turns the player's last swipe into lastShot, while ComputeAIShotData and
 * SetupLastShotFromNetwork fill lastShot for a bot or a remote shot. The PrepareAnim methods
 * choose animId and animName, which PlayShot then plays. MoveToNextPosition steps along the ring
 * between shots and advances the distance after enough moves.
 */
using System;
using System.Collections;
using UnityEngine;
using Soccer.Stage;
using Soccer.Player;

namespace Soccer.Player
{
    [AddComponentMenu("Soccer/Player/PlayerShots")]
    public class PlayerShots : MonoBehaviour
    {
		/// <summary>
		/// Static, so one switch governs every instance. When it is true and the shot is not from
		/// the AI, ClampDirection turns its two post directions by shotAngleTargetOffset before it
		/// tests the aim.
		/// </summary>
		public static bool UseCorrection = true;

        public enum Distance
        {
            Near, Mid, Far, Count
        }

        public enum PositioningType
        {
            Normal, Left, Right, MiddleLeft, MiddleRight
        }

        [HideInInspector]
		public float speedPercent;
        [NonSerialized]
		public int trickIndex;
		/// <summary>
		/// Display speed from GameplayManager.calculateSpeed for a local shot, or the speed carried
		/// by a network shot.
		/// </summary>
		public int RealSpeed;

        /// <summary>
        /// OnStartGame uses this outside penalty kicks and the Goalkeeper mini game, which start at
        /// Mid. A LuckyShot game without a wall keeps its current distance instead.
        /// </summary>
        public Distance startDistance;
        /// <summary>
        /// Current distance ring. Its enum name is appended to the tag prefix to find position
        /// groups, and MoveToNextPosition and MoveToNextDistance advance it modulo Distance.Count.
        /// </summary>
        Distance currDistance = Distance.Near;

        /// <summary>
        /// Start position from the PrepareNewShot call before the latest one.
        /// </summary>
        public Vector3 prevStartPosition { get; private set; }
        /// <summary>
        /// Shot start at ground level (y = 0). It is set by PrepareNewShot and read by PlaceStriker
        /// and SetupLastShotFromNetwork.
        /// </summary>
        public Vector3 startPosition { get; private set; }
		/// <summary>
		/// Horizontal unit direction from the start to the goal center, used by PlaceStriker to
		/// face the striker.
		/// </summary>
		public Vector3 direction { get; private set; }

		/// <summary>
		/// Horizontal plane one ball radius above the field center. ComputeShotData uses it to stop
		/// the aim ray where the ball would reach the ground.
		/// </summary>
		public Plane fieldPlane { get; private set; }
        /// <summary>
        /// Vertical plane through the start point, with its normal pointing back toward the
        /// shooter. Swipe screen points are projected onto it, and its normal gives the sideways
        /// direction for lateral force.
        /// </summary>
        public Plane ballPlane { get; private set; }
		/// <summary>
		/// Plane of the goal mouth. Ray hits on it give the shot distance and the final target.
		/// </summary>
		public Plane goalPlane { get; private set; }

        /// <summary>
        /// Goal opening shrunk by one ball radius at each post and at the bar, so a ball center
        /// inside it fits in the goal. For example, with a goal 7 wide and a radius of 0.1, the
        /// rect starts 3.4 left of the goal center and is 6.8 wide.
        /// </summary>
        public Rect goalArea { get; private set; }

		/// <summary>
		/// Striker model. Awake reads its Animator, and PlaceStriker moves, turns and scales it.
		/// </summary>
		public Transform striker;

        /// <summary>
        /// Current node in a circular list of ShootPosition objects linked by next and prev, with
        /// head and tail ends. It is null until ResetStartPosition picks one.
        /// </summary>
        ShootPosition shotStartPosition = null;

        /// <summary>
        /// Passed to ShootPosition.PlacePlayer, RemovePlayer and GetPosition, so two shooters on
        /// one node get separate offsets. Without a wall, OnStartGame also makes player 0 step
        /// forward through the ring.
        /// </summary>
        public int playerId = 0;
        /// <summary>
        /// Aim point from the last swipe or from the AI target. GetFlyingTime takes its height as
        /// the shot height.
        /// </summary>
        Vector3 lastDestination;
        /// <summary>
        /// Target the shot aims at before the lateral curve. It is written by GetFlyingTime, by the
        /// wall avoidance in ComputeAIShotData, and by ComputeShotData.
        /// </summary>
        Vector3 lastShotTarget;

        /// <summary>
        /// Chooses shotStartPosition for currDistance. With no current node, it picks an end node,
        /// or the node after head, of the first matching group. With a current node, it looks up
        /// the node with the same index among the groups at the current distance, which is how a
        /// change of distance keeps the shooter's slot. In BoxTakedown the node is cleared and
        /// moveDirection is set to true first, so the choice always restarts at head.
        /// </summary>
        void ResetStartPosition(GameplayManager.StateData data)
        {
            if (data.gameType == GameplayManager.GameType.MiniGame && data.miniGameType == GameplayManager.MiniGameType.BoxTakedown)
            {
                moveDirection = true;
                shotStartPosition = null;
            }

            // -1 marks that no node is selected yet, so a fresh group is searched.
            int idx = -1;
            if (shotStartPosition != null)
                idx = shotStartPosition.index;

            if (idx == -1)
            {
                ShootPositionsGroup positions = null;
                // The tag is the enum name joined to the prefix, for example
                // ShotStartPositionsMid.
                GameObject[] list = GameObject.FindGameObjectsWithTag("ShotStartPositions" + currDistance);
                foreach (GameObject item in list)
                {
                    positions = item.GetComponent<ShootPositionsGroup>();
                    // A Goalkeeper mini game reuses the penalty-kick group. If no group matches,
                    // positions keeps the last group the loop read.
                    if (positions.gameType == data.gameType || (positions.gameType == GameplayManager.GameType.PenaltyKicks && data.gameType == GameplayManager.GameType.MiniGame && data.miniGameType == GameplayManager.MiniGameType.Goalkeeper))
                    {
                        break;
                    }
                }

                // Penalty kicks outside the two tutorials, and LuckyShot, honour positioningType.
                // This test reads the game type from GameplayManager rather than from data.
                if ((Manager<GameplayManager>.Get().GetStateData().gameType == GameplayManager.GameType.PenaltyKicks
                    && !Manager<TutorialManager>.Get().IsInState(typeof(GoalkeepingTutorial))
                    && !Manager<TutorialManager>.Get().IsInState(typeof(ShootingRaceTutorial)))
                    || (data.gameType == GameplayManager.GameType.MiniGame && data.miniGameType == GameplayManager.MiniGameType.LuckyShot))
                {
                    // The middle slots take the node after head and set the stepping direction.
                    // Left takes head and steps forward; Right takes tail and steps back.
                    if (data.positioningType == PositioningType.MiddleLeft)
                    {
                        shotStartPosition = positions.head.next;
                        moveDirection = false;
                    }
                    else if (data.positioningType == PositioningType.MiddleRight)
                    {
                        shotStartPosition = positions.head.next;
                        moveDirection = true;
                    }
                    else if (data.positioningType == PositioningType.Left)
                    {
                        shotStartPosition = positions.head;
                        moveDirection = true;
                    }
                    else if (data.positioningType == PositioningType.Right)
                    {
                        shotStartPosition = positions.tail;
                        moveDirection = false;
                    }
                    else
                    {
                        // Normal positioning starts at head when stepping forward and at tail when
                        // stepping back.
                        shotStartPosition = moveDirection ? positions.head : positions.tail;
                    }
                }
                else
                {
                    shotStartPosition = moveDirection ? positions.head : positions.tail;
                }
            }
            else
            {
                // Cleared first, so if no group at this distance holds the same index, the node
                // stays null.
                shotStartPosition = null;
                GameObject[] list = GameObject.FindGameObjectsWithTag("ShotStartPositions" + currDistance);
                foreach (GameObject item in list)
                {
                    ShootPositionsGroup positions = item.GetComponent<ShootPositionsGroup>();
                    // Skips groups whose type is the other one of Default and PenaltyKicks, so a
                    // Default game never lands on a penalty node and the reverse. Groups of any
                    // other type are searched.
                    if (((positions.gameType == GameplayManager.GameType.PenaltyKicks) && (data.gameType == GameplayManager.GameType.Default))
                        || ((positions.gameType == GameplayManager.GameType.Default) && (data.gameType == GameplayManager.GameType.PenaltyKicks)))
                    {
                        continue;
                    }

                    ShootPosition currentPosition = positions.head;
                    // Walks the ring once, stopping when it comes back round to head.
                    do
                    {
                        if (currentPosition.index == idx)
                        {
                            shotStartPosition = currentPosition;
                            break;
                        }
                        currentPosition = currentPosition.next;
                    } while (currentPosition != positions.head);
                    if (shotStartPosition != null)
                    { 
                        break; 
                    }
                }
            }
        }

        public ShootPosition ShotStartPosition
        {
            get { return shotStartPosition; }
        }

        public Distance GetCurrentDistance()
        {
            return currDistance;
        }
        /// <summary>
        /// Pulls a flat shot direction that points outside the goal back toward the nearer post. gp
        /// and gm are unit vectors from the shooter to points just inside each post, at 0.495 of
        /// the goal width from center. A direction past one of them is turned back so it ends
        /// outside by half its overshoot, but never by more than maxErrorAngle for the distance.
        /// For example, with maxErrorAngle 3, an aim 10 degrees outside ends 3 outside, and 4
        /// outside ends 2 outside. It also returns the shorter and longer horizontal post
        /// distances.
        /// </summary>
        void ClampDirection(Transform goalCenter, ref Vector3 finalDir, out float distanceMin, out float distanceMax,bool aiEnabled)
        {
            // The start point includes this player's offsets from PlacePlayer, so two shooters on
            // one node clamp against their own angles.
            Vector3 s = shotStartPosition.GetPosition(goalCenter.position, offsetAngle, playerId, offsetDistance);
            Vector3 gp = goalCenter.TransformPoint(Vector3.right * Soccer.goalWidth * 0.495f) - s;
            gp.y = 0.0f;
            distanceMin = gp.magnitude;
            gp *= 1.0f / distanceMin;
            Vector3 c = goalCenter.position - s;
            c.y = 0.0f;
            float d = c.magnitude;
            c *= 1.0f / d;
            Vector3 gm = goalCenter.TransformPoint(Vector3.right *Soccer.goalWidth* -0.495f) - s;
            gm.y = 0.0f;
            distanceMax = gm.magnitude;
            gm *= 1.0f / distanceMax;
            // The two post distances are sorted so that distanceMin is the nearer one.
            if (distanceMin > distanceMax)
            {
                float tmp = distanceMin;
                distanceMin = distanceMax;
                distanceMax = tmp;
            }



            // Widening by the center distance keeps the center inside the range that callers use
            // to normalise the shot distance with (distance - min) / (max - min).
            distanceMin = Mathf.Min(d, distanceMin);
            distanceMax = Mathf.Max(d, distanceMax);

			// Count or any other value leaves the allowance at 0. The pull-back then snaps an
			// outside aim exactly onto the post.
			float maxErrorAngle = 0.0f;
            if (currDistance == Distance.Near)
            {
				maxErrorAngle = Soccer.shotMaxAngleErrorNear;
            }
            else if (currDistance == Distance.Mid)
            {
				maxErrorAngle = Soccer.shotMaxAngleErrorMid;
            }
            else if (currDistance == Distance.Far)
            {
				maxErrorAngle = Soccer.shotMaxAngleErrorFar;
            }


			
			// Only the human shot is corrected. The two post directions are turned in opposite
			// senses by shotAngleTargetOffset, which moves where the pull-back begins on each
			// side.
			if(!aiEnabled && UseCorrection)
			{
				gp = Quaternion.AngleAxis(Soccer.shotAngleTargetOffset, Vector3.up) * gp;
				gm = Quaternion.AngleAxis(-Soccer.shotAngleTargetOffset, Vector3.up) * gm; 

			}
			
			
			
			
            // y component of the ground-plane cross product of gp and finalDir. A positive value
            // is the case treated as past the gp post.
            float cross = gp.x * finalDir.z - finalDir.x * gp.z;
            Quaternion rot = Quaternion.identity;
            if (cross > 0.0f)
            {
                float dot = gp.x * finalDir.x + gp.z * finalDir.z;
                // Signed angle in degrees. A rotation by this angle alone would put finalDir
                // exactly on gp.
                float angle = Mathf.Atan2(cross, dot) * Mathf.Rad2Deg;

                // c1 gives back half of the turn, capped at maxErrorAngle, so the result stays
                // slightly outside the post.
                float c1 = Mathf.Max(-maxErrorAngle, -angle * 0.5f);
                rot = Quaternion.Euler(0.0f, angle + c1, 0.0f);
            }
            else
            {
                // The same test mirrored for the gm post with the opposite sign. Directions
                // between the posts fail both tests and keep the identity rotation.
                cross = gm.x * finalDir.z - finalDir.x * gm.z;
                if (cross < 0.0f)
                {
                    float dot = gm.x * finalDir.x + gm.z * finalDir.z;
                    float angle = Mathf.Atan2(cross, dot) * Mathf.Rad2Deg;

                    float c1 = Mathf.Min(maxErrorAngle, -angle * 0.5f);
                    rot = Quaternion.Euler(0.0f, angle + c1, 0.0f);
                }
            }

            finalDir = rot * finalDir;
        }

        /// <summary>
        /// Caches the striker's Animator for every play call, so striker must be assigned in the
        /// scene before Awake runs.
        /// </summary>
        void Awake()
        {
            animator = striker.GetComponent<Animator>();
        }

        /// <summary>
        /// Resets per-game state and places this shooter at its first node. The order matters:
        /// currDistance and moveDirection are set before ResetStartPosition reads them.
        /// shotStartPosition is cleared first, so that call searches afresh instead of looking up
        /// the old index.
        /// </summary>
        public void OnStartGame(GameplayManager.StateData data)
        {
			shotStartPosition = null;
            // Pending move counts spent by MoveToNextPosition in wall mode.
            AINeedToMove = 0;
            NeedToMove = 0;

            if (data.useWall)
            {
                currDistance = data.gameType == GameplayManager.GameType.PenaltyKicks || (data.gameType == GameplayManager.GameType.MiniGame  && data.miniGameType == GameplayManager.MiniGameType.Goalkeeper) ? Distance.Mid : startDistance;
                moveDirection = true;
                // Seeded from the game's randomSeed, so the same seed always gives the same
                // starting direction. Next(0, 100) > 50 is true for 51 to 99, which is 49 of the
                // 100 values.
                System.Random rnd = new System.Random(data.randomSeed);
                moveDirection = rnd.Next(0, 100) > 50;
                movesCounter = 0;
            }
            else
            {
                // LuckyShot without a wall keeps the distance it already has.
                if (!(data.gameType == GameplayManager.GameType.MiniGame && data.miniGameType == GameplayManager.MiniGameType.LuckyShot))
                    currDistance = data.gameType == GameplayManager.GameType.PenaltyKicks || (data.gameType == GameplayManager.GameType.MiniGame && data.miniGameType == GameplayManager.MiniGameType.Goalkeeper) ? Distance.Mid : startDistance;

                // Without a wall, penalty modes and player 0 step forward through the ring, and
                // other players step backward.
                moveDirection = data.gameType == GameplayManager.GameType.PenaltyKicks || (data.gameType == GameplayManager.GameType.MiniGame && data.miniGameType == GameplayManager.MiniGameType.Goalkeeper) || playerId == 0;
                movesCounter = 0;
            }

            ResetStartPosition(data);

            // Registers this player on the node and returns the angle and distance offsets that
            // every later GetPosition call for this player uses.
            shotStartPosition.PlacePlayer(data, playerId, out offsetAngle, out offsetDistance);

            // The red/blue particle indicator is only looked up on the opponent's striker. On
            // other instances it stays null, and StopIndicatorMovement checks for that.
            if (data.otherPlayerShots == this)
            {
                redBlueIndicator = striker.Find("RedBlueIndicator").GetComponent<ParticleSystem>();
            }

            if (striker != null)
            {
                // The striker is visible in penalty kicks or when the game data asks for one.
                striker.gameObject.SetActive(data.gameType == GameplayManager.GameType.PenaltyKicks || data.useStriker);
            }
        }
        /// <summary>
        /// Recomputes the start point, aim direction and the three planes for the current node. It
        /// must run after any change of node and before PlaceStriker or ComputeShotData, which read
        /// these values.
        /// </summary>
        public void PrepareNewShot(GameplayManager.StateData data)
        {
            Vector3 s = shotStartPosition.GetPosition(data.goalCenter.position, offsetAngle, playerId, offsetDistance);
            // Flattened, so the direction and ballPlane are built at ground level.
            s.y = 0.0f;

            Vector3 t = data.goalCenter.position;

            Vector3 dir = t - s;
            dir.y = 0.0f;
            dir.Normalize();

            prevStartPosition = startPosition;
            startPosition = s;
            direction = dir;

            trickIndex = 0;

            // Raised by the ball radius, so a ray hit marks where the ball center would reach the
            // ground.
            fieldPlane = new Plane(Vector3.up, data.fieldCenter.position + Vector3.up * Soccer.ballRadius);

			// The normal points from the goal back toward the start.
			ballPlane = new Plane(-dir, s);
            goalPlane = new Plane(data.goalCenter.forward, data.goalCenter.position);

            goalArea = new Rect(t.x - Soccer.goalWidth*0.5f + Soccer.ballRadius, t.y, Soccer.goalWidth - Soccer.ballRadius * 2.0f, Soccer.goalHeight- Soccer.ballRadius);
        }

        /// <summary>
        /// Puts the striker at startPosition facing the goal, sets the scale, head target and idle
        /// pose for the mode, then notifies the targets and weather managers. It relies on
        /// PrepareNewShot having set startPosition and direction.
        /// </summary>
        public void PlaceStriker(bool isPlayer, GameplayManager.StateData data, bool resetHeadPos = true)
        {
			striker.position = startPosition;
			striker.rotation = Quaternion.LookRotation(direction);

            Manager<global::Soccer.Targets.TargetsManager>.Get().OnPlayerPositionChanged();
            if (data.gameType == GameplayManager.GameType.PenaltyKicks || (data.gameType == GameplayManager.GameType.MiniGame && data.miniGameType == GameplayManager.MiniGameType.Goalkeeper))
            {
                // Penalty modes show the local player's striker at 0.9 and the other at 1.131.
                // When the other shooter is at index 0, it becomes 1.131 × 1.01 ≈ 1.142.
                striker.localScale = Vector3.one * (isPlayer ? 0.9f : 1.131f);

                if (!isPlayer && data.otherPlayerShots.shotStartPosition.index == 0)
                {
                    striker.localScale = striker.localScale * 1.01f;
                }

                if (!isPlayer && resetHeadPos)
                {
                    // The opponent's head aims at fixed points for start indexes 0 to 2. Any other
                    // index leaves the head target as it was.
                    switch (data.otherPlayerShots.shotStartPosition.index)
                    {
                        case 0:
                            striker.GetComponent<LookAtShotPos>().SetShotPos(new Vector3(-0.8f, 1, 0), true);
                            break;
                        case 1:
                            striker.GetComponent<LookAtShotPos>().SetShotPos(new Vector3(-0.25f, 1, 0), true);
                            break;
                        case 2:
                            striker.GetComponent<LookAtShotPos>().SetShotPos(new Vector3(-1.85f, 1, 0), true);
                            break;
                    }
                }
            }
            else
                striker.localScale = Vector3.one * 0.9f;

            // The shot position switch is read from PlayerPrefs. A key that was never set reads 0,
            // which is off.
            bool switchEnabled = PlayerPrefs.GetInt(Soccer.shotPos) == 1;

            string anim = "Idle";
            if (data.gameType == GameplayManager.GameType.PenaltyKicks || (data.gameType == GameplayManager.GameType.MiniGame && data.miniGameType == GameplayManager.MiniGameType.Goalkeeper))
            {
                // In penalty modes, only the local player with the switch on uses the reversed
                // idle.
                anim = switchEnabled ? isPlayer ? "Idle_Reversed" : "Idle" : "Idle";
            }
            else
            {
                // Elsewhere the switch flips which side is reversed: with it on, the local player
                // is reversed; with it off, the opponent is.
                anim = switchEnabled ? isPlayer ? "Idle_Reversed" : "Idle" : isPlayer ? "Idle" : "Idle_Reversed";
            }
            animator.Play(anim, 0, 0.0f);
            // Update(0) applies the first frame at once, so the pose is right before the next
            // frame renders.
            animator.Update(0.0f);

            if (isPlayer)
            {
                if(Manager<GameplayManager>.Get().GetStateData().miniGameType != GameplayManager.MiniGameType.BoxTakedown)
                {
                    UIRoot.Instance.IngamePage.HidePlayerPointsNotice();
                }
            }
            else
            {
                // Placing the opponent stops any running red/blue indicator.
                StopIndicatorMovement();
            }
            // Weather is told about the local player, or about either shooter in penalty modes.
            if (isPlayer || data.gameType == GameplayManager.GameType.PenaltyKicks || (data.gameType == GameplayManager.GameType.MiniGame && data.miniGameType == GameplayManager.MiniGameType.Goalkeeper))
                WeatherManager.Instance.OnPlayerPositionChanged(striker.transform, isPlayer, true);
        }

        /// <summary>
        /// Strength is 1 minus the normalised flight time, or the normalised swipe score when
        /// called from ComputeShotData, so only the top fifth of the range counts as fast.
        /// </summary>
        public bool IsFastShot(float strength)
        {
            return strength > 0.8f;
        }

        /// <summary>
        /// Sets animName and animId from an animation id received for a remote shot, and points the
        /// striker's head at lastShot's target. It reads lastShot, so the shot data must already be
        /// stored, for example by SetupLastShotFromNetwork.
        /// </summary>
        public void PrepareAnimFromNetwork(GameplayManager.StateData _data, int _animId)
        {
            bool switchEnabled = PlayerPrefs.GetInt(Soccer.shotPos) == 1;
            bool isPenaltyMode = _data.gameType == GameplayManager.GameType.PenaltyKicks || (_data.gameType == GameplayManager.GameType.MiniGame && _data.miniGameType == GameplayManager.MiniGameType.Goalkeeper);
            bool isPlayerShot = _data.playerShots == this;
            if (isPenaltyMode)
            {
                SoccerAnalyticsEvents.Instance.OnKicksSpecialMovePrepared(Soccer.shotAnimationsPenalty[_animId].specialMove);
                animName = Soccer.shotAnimationsPenalty[_animId].name;
            }
            else
            {
                animName = Soccer.shotAnimations[_animId].name;

                // Outside penalty modes, the name gets _Reversed whenever the switch is off,
                // whichever side the shot belongs to.
                if (!switchEnabled)
                    animName += "_Reversed";
            }


            // The look-at flags always come from the penalty table at _animId, in any mode. The
            // head turns for the opponent's shot, or for the own shot when the entry has fakeLook.
            if (!isPlayerShot || Soccer.shotAnimationsPenalty[_animId].fakeLook)
            {
                if (Soccer.shotAnimationsPenalty[_animId].lookAtTarget)
                {
                    LookAtShotPos joint = striker.GetComponent<LookAtShotPos>();
                    // In penalty modes a curved shot looks at target, the point before the lateral
                    // curve. Direct shots and other modes look at finalTarget.
                    if (isPenaltyMode && !lastShot.directShot)
                    {
                        joint.SetShotPos(lastShot.target, false);
                    }
                    else
                    {
                        joint.SetShotPos(lastShot.finalTarget, false);
                    }
                    joint.reversed = Soccer.shotAnimationsPenalty[_animId].fakeLook;
                }
            }
            animId = _animId;
        }

        /// <summary>
        /// Stops the particles and the follow coroutine. Either may be absent, so each is checked
        /// before use.
        /// </summary>
        void StopIndicatorMovement()
        {
            if (redBlueIndicator != null)
            {
                redBlueIndicator.Stop();
            }
            if (MoveIndicator != null)
            {
                StopCoroutine(MoveIndicator);
                MoveIndicator = null;
            }
        }

        public int redBlueColor = 0; //0 is blue, 1 is red.
        /// <summary>
        /// Coroutine that waits one frame, then waits until the in-game countdown ends, picks a
        /// colour and starts the particles following the head. It needs redBlueIndicator, which
        /// OnStartGame finds only for the opponent's component.
        /// </summary>
        public IEnumerator ShowRedBlueIndicator(float a)
        {
            yield return null;

            while (UIRoot.Instance.IngamePage.IsCountdownActive())
            {
                yield return null;
            }


            // Stops an indicator from an earlier call, so only one follow coroutine runs.
            StopIndicatorMovement();

            // Blue when a uniform draw falls under blueChance. With blueChance 0.7 about 70% of
            // shots show blue, and 1.0 makes every shot blue.
            redBlueColor = UnityEngine.Random.Range(0.0f, 1.0f) < Manager<GameplayManager>.Get().GetStateData().miniGameData.redBlueConfig.blueChance ? 0 : 1;

            ParticleSystem.MainModule main = redBlueIndicator.main;
            main.startColor = redBlueColor == 0
                              ? ((Color) new Color(0, 0.27f, 1, 1))
                              : ((Color) new Color(0.82f, 0.09f, 0.12f, 1));

            redBlueIndicator.Play();

            MoveIndicator = StartCoroutine(MoveIndicatorCO());
        }

        Coroutine MoveIndicator;
        /// <summary>
        /// Keeps the indicator 0.7 units above the HeadJoint sibling every frame until
        /// StopIndicatorMovement stops it. It ends at once if HeadJoint is not found.
        /// </summary>
        IEnumerator MoveIndicatorCO()
        {
            Transform indicator = redBlueIndicator.transform;
            Transform headJointTransform = redBlueIndicator.transform.parent.transform.Find("HeadJoint");

            if (indicator == null || headJointTransform == null) yield break;

            while (true)
            {
                indicator.position = headJointTransform.position + Vector3.up * 0.7f;
                yield return null;
            }
        }

        /// <summary>
        /// Chooses the animation id for a local shot: 1 + trickIndex for a trick with special
        /// moves, otherwise 1 for a fast shot and 0 for a normal one. With trickIndex 2 this gives
        /// 4. The id is returned, stored in animId and, when it is inside the mode's table, turned
        /// into animName; an id past the table leaves animName unchanged. It also aims the head and
        /// marks lastShot as special when the id is above 1.
        /// </summary>
        public void PrepareAnim(GameplayManager.StateData data, out int _animId, float speed = -1.0f)
        {
            bool switchEnabled = PlayerPrefs.GetInt(Soccer.shotPos) == 1;
            bool isPenaltyMode = data.gameType == GameplayManager.GameType.PenaltyKicks || (data.gameType == GameplayManager.GameType.MiniGame && data.miniGameType == GameplayManager.MiniGameType.Goalkeeper);
            bool isPlayerShot = data.playerShots == this;

            bool isTrick = trickIndex > 0;
            // A negative speed, the default, falls back to lastShot's strength.
            bool isFast = IsFastShot(speed >= 0.0f ? speed : lastShot.strength);
            // The Goalkeeper mini game always allows special moves. This check reads
            // miniGameData.minigameType rather than data.miniGameType.
            bool useSpecialMove = (data.useSpecialMove || (data.gameType == GameplayManager.GameType.MiniGame && data.miniGameData.minigameType == GameplayManager.MiniGameType.Goalkeeper));
            if (isTrick && useSpecialMove)
            {
                _animId = 1 + trickIndex;
            }
            else
            {
                _animId = isFast ? 1 : 0;
            }

            if (isPenaltyMode)
            {
                if (_animId < Soccer.shotAnimationsPenalty.Length)
                {
                    animName = Soccer.shotAnimationsPenalty[_animId].name;
                    SoccerAnalyticsEvents.Instance.OnKicksSpecialMovePrepared(Soccer.shotAnimationsPenalty[_animId].specialMove);
                    // Penalty names are reversed only for the local player with the switch on.
                    if (switchEnabled && isPlayerShot)
                        animName += "_Reversed";
                }
            }
            else
            {
                if (_animId < Soccer.shotAnimations.Length)
                {
                    animName = Soccer.shotAnimations[_animId].name;
                    // Elsewhere the name is reversed when the switch and the ownership agree:
                    // switch on for the local shot, or switch off for the other shot.
                    if ((switchEnabled && isPlayerShot) || (!switchEnabled && !isPlayerShot))
                        animName += "_Reversed";
                }
            }

            animId = _animId;

            // Indexes the penalty table even outside penalty modes, so the id is clamped to that
            // table as well.
            int lookAnimId = Mathf.Min(_animId, Soccer.shotAnimationsPenalty.Length - 1);
            // The head turns only when the entry has lookAtTarget, and then only for the
            // opponent's shot or for a fakeLook entry.
            bool isLookAtTarget = (!isPlayerShot || Soccer.shotAnimationsPenalty[lookAnimId].fakeLook) && Soccer.shotAnimationsPenalty[lookAnimId].lookAtTarget;
            if (isLookAtTarget)
            {
                if (isPenaltyMode && !lastShot.directShot)
                {
                    striker.GetComponent<LookAtShotPos>().SetShotPos(lastShot.target, false);

                }
                else
                {
                    striker.GetComponent<LookAtShotPos>().SetShotPos(lastShot.finalTarget, false);

                }
                // In the Goalkeeper mini game with red/blue on and blueChance below 1, about half
                // the shots also reverse the look.
                bool usePanenkaFake = data.gameType == GameplayManager.GameType.MiniGame
                    && data.miniGameType == GameplayManager.MiniGameType.Goalkeeper
                    && UnityEngine.Random.Range(0.0f, 1.0f) > 0.5f
                    && data.miniGameData.redBlueConfig.blueChance < 1.0f
                    && data.miniGameData.redBlueConfig.useRedBlue;

                striker.GetComponent<LookAtShotPos>().reversed = Soccer.shotAnimationsPenalty[lookAnimId].fakeLook || usePanenkaFake;
            }

            // Ids 0 and 1 are the normal and fast kicks, and anything higher is a special move.
            lastShot.isSpecial = _animId > 1;
        }


        /// <summary>
        /// Bot counterpart of PrepareAnim: it applies the same id rule to the given strength and
        /// writes the result straight into animId. Penalty names are never reversed here. Elsewhere
        /// the name is reversed when the switch is off, which matches PrepareAnim's rule for a shot
        /// that is not the local player's. Head aiming is left to ComputeHeadDirectionBot.
        /// </summary>
        public void PrepareAnimBot(GameplayManager.StateData data, float strength, Vector3 finalTarget)
        {
            bool switchEnabled = PlayerPrefs.GetInt(Soccer.shotPos) == 1;
            bool isPenaltyMode = data.gameType == GameplayManager.GameType.PenaltyKicks || (data.gameType == GameplayManager.GameType.MiniGame && data.miniGameType == GameplayManager.MiniGameType.Goalkeeper);

            bool isTrick = trickIndex > 0;
            bool isFast = IsFastShot(strength);
            bool useSpecialMove = (data.useSpecialMove || (data.gameType == GameplayManager.GameType.MiniGame && data.miniGameData.minigameType == GameplayManager.MiniGameType.Goalkeeper));

            if (isTrick && useSpecialMove)
            {
                animId = 1 + trickIndex;
            }
            else
            {
                animId = isFast ? 1 : 0;
            }

            if (isPenaltyMode)
            {
                if (animId < Soccer.shotAnimationsPenalty.Length)
                {
                    animName = Soccer.shotAnimationsPenalty[animId].name;
                    SoccerAnalyticsEvents.Instance.OnKicksSpecialMovePrepared(Soccer.shotAnimationsPenalty[animId].specialMove);
                }
            }
            else
            {
                if (animId < Soccer.shotAnimations.Length)
                {
                    animName = Soccer.shotAnimations[animId].name;
                    if (!switchEnabled)
                        animName += "_Reversed";
                }
            }
        }

        /// <summary>
        /// Pre compute before the shot
        /// </summary>
        public void ComputeHeadDirectionBot(GameplayManager.StateData data)
        {

            // Reads the penalty table at animId in every mode, so the animId set by PrepareAnimBot
            // must be inside that table. Unlike PrepareAnim there is no ownership check: any
            // lookAtTarget entry turns the head.
            bool isLookAtTarget = Soccer.shotAnimationsPenalty[animId].lookAtTarget;
            bool isPenaltyMode = data.gameType == GameplayManager.GameType.PenaltyKicks || (data.gameType == GameplayManager.GameType.MiniGame && data.miniGameType == GameplayManager.MiniGameType.Goalkeeper);

            if (isLookAtTarget)
            {
                if (isPenaltyMode && !lastShot.directShot)
                {
                    striker.GetComponent<LookAtShotPos>().SetShotPos(lastShot.target, false);
                }
                else
                {
                    striker.GetComponent<LookAtShotPos>().SetShotPos(lastShot.finalTarget, false);
                }

                bool usePanenkaFake = data.gameType == GameplayManager.GameType.MiniGame
                    && data.miniGameType == GameplayManager.MiniGameType.Goalkeeper
                    && UnityEngine.Random.Range(0.0f, 1.0f) > 0.5f
                    && data.miniGameData.redBlueConfig.blueChance < 1.0f
                    && data.miniGameData.redBlueConfig.useRedBlue;

                striker.GetComponent<LookAtShotPos>().reversed = Soccer.shotAnimationsPenalty[animId].fakeLook || usePanenkaFake;
            }
        }


        /// <summary>
        /// No camera shakes
        /// </summary>
        public float PlayShotTutorial()
        {
            // Plays animName at the entry's animationSpeed and returns the seconds until ball
            // contact. For example, impactTime 0.6 at speed 1.2 gives 0.5.
            float realImpactTime = Soccer.shotAnimationsPenalty[animId].impactTime;
			animator.speed = Soccer.shotAnimationsPenalty[animId].animationSpeed;
			animator.Play(animName, 0, 0);
            animator.Update(0);
            return realImpactTime / animator.speed;
        }
        public float GetShotDurationFK()
        {
            // Same contact delay as the penalty path of PlayShot, computed without playing the
            // clip.
            float realImpactTime = Soccer.shotAnimationsPenalty[animId].impactTime;

            return realImpactTime / Soccer.shotAnimationsPenalty[animId].animationSpeed;

        }

        /// <summary>
        /// Plays animName and returns the seconds until the foot meets the ball. Penalty modes use
        /// the entry's fixed speed. Otherwise the clip is stretched so contact falls extraDelay
        /// later, having already run for startTime: speed = impactTime / (impactTime + extraDelay −
        /// startTime). For example, impactTime 0.5, extraDelay 0.2 and startTime 0 give speed 0.714
        /// and return 0.7.
        /// </summary>
        public float PlayShot(GameplayManager.StateData data, float extraDelay, float startTime)
        {
            if ((data.gameType == GameplayManager.GameType.PenaltyKicks) || (data.gameType == GameplayManager.GameType.MiniGame && data.miniGameData.minigameType == GameplayManager.MiniGameType.Goalkeeper))
            {
                float realImpactTime = Soccer.shotAnimationsPenalty[animId].impactTime;
				animator.speed = Soccer.shotAnimationsPenalty[animId].animationSpeed;
				animator.Play(animName, 0, 0);
                animator.Update(0);
                return realImpactTime / animator.speed;
            }
            else
            {
                float realImpactTime = Soccer.shotAnimations[animId].impactTime;
                float animSpeed = realImpactTime / (realImpactTime + extraDelay - startTime);
                // Only speeds between 0 and 1.2 are used. A clip that would have to run faster, or
                // a result that is not positive, goes to the branch below.
                if (animSpeed < 1.2f && animSpeed > 0.0f)
                {
                    animator.speed = animSpeed;
                    animator.Play(animName, 0, 0);
                    animator.Update(0);
                    return realImpactTime / animator.speed;
                }
                else
                {
                    // The fallback plays at normal speed, jumping startTime into the clip, clamped
                    // to the clip's length. For example, impactTime 0.5, startTime 0.3 and
                    // extraDelay 0 would need speed 2.5, so this branch runs and returns 0.2.
                    animator.speed = 1.0f;
                    animator.Play(animName, 0, 0);
                    animator.Update(0);

                    // The state info is read after the first Play and Update, so info.length is
                    // the length of this clip.
                    AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);

                    float t = startTime <= info.length ? startTime : info.length;

                    animator.Play(animName, 0, t / info.length);
                    animator.Update(0);
                    return (realImpactTime - startTime) / animator.speed;
                }
            }
        }

        /// <summary>
        /// Plays the run-up clip with the same side rule as PlaceStriker uses outside penalty
        /// modes. The local animName hides the field of the same name, so the clip prepared for the
        /// kick is kept.
        /// </summary>
        public void PlayShotStartAnim()
        {
            bool switchEnabled = PlayerPrefs.GetInt(Soccer.shotPos) == 1;
            // Compares player ids, not instances, to find the local shooter.
            bool isPlayerShot = Manager<GameplayManager>.Get().GetStateData().playerShots.playerId == playerId;
            string animName = switchEnabled ? isPlayerShot ? "Shot_Start_Reversed" : "Shot_Start" : isPlayerShot ? "Shot_Start" : "Shot_Start_Reversed";
            animator.Play(animName, 0, 0);
            animator.Update(0);
        }


        public void SetAnimSwipeSpeed(float speed)
        {
            // Swipe speeds below 10 select the weak kick variant in the animator.
            animator.SetBool("IsWeak", speed < 10);
        }

        public float GetAnimDelay(GameplayManager.StateData data)
        {
            // 0.233 seconds of clip time converted to real time at the current animator speed. At
            // speed 0.5 it returns 0.466.
            return 0.233f / animator.speed;
        }

        /// <summary>
        /// With both delays at 0 the stretch ratio is 1, so the clip plays at speed 1 and the call
        /// returns impactTime.
        /// </summary>
        public float PlayShot(GameplayManager.StateData data)
        {
            return PlayShot(data, 0.0f, 0.0f);
        }

        public float PlayShot(GameplayManager.StateData data, float extraDelay)
        {
            return PlayShot(data, extraDelay, 0.0f);
        }

        /// <summary>
        /// Intersects an infinite line with a plane, in either direction along the line. It returns
        /// false, leaving intersection at zero, when the line is nearly parallel to the plane.
        /// length is measured in multiples of lineVec but applied along lineVec.normalized, so the
        /// result is exact only for a unit lineVec. For example, point (0,0,0), direction (0,0,1)
        /// and a plane through (0,0,−20) with normal (0,0,1) give length −20 and intersection
        /// (0,0,−20).
        /// </summary>
        public static bool LinePlaneIntersection(out Vector3 intersection, Vector3 linePoint, Vector3 lineVec, Vector3 planeNormal, Vector3 planePoint)
        {
            intersection = Vector3.zero;
            float length;
            float dotNumerator;
            float dotDenominator;
            Vector3 vector;

            dotNumerator = Vector3.Dot((planePoint - linePoint), planeNormal);
            dotDenominator = Vector3.Dot(lineVec, planeNormal);

            // |dot| ≤ 0.05 rejects near-parallel lines, whose hits would lie very far away. With
            // unit vectors, this means an angle of under about 2.9 degrees to the plane.
            if (Math.Abs(dotDenominator) <= 0.05f)
                return false;

            length = dotNumerator / dotDenominator;

            vector = (lineVec.normalized * length);

            intersection = linePoint + vector;

            return true;
        }


        /// <summary>
        /// Builds lastShot for a bot shot aimed at target. GetFlyingTime gives the flight time,
        /// curve and final target. With a wall and willHit, a sphere cast against the wall at its
        /// predicted position picks a gap beside the barrier that was hit, aims there, and sets a
        /// lateral force that curves the ball back to the final target. The wall is moved for the
        /// test and put back afterwards.
        /// </summary>
        public void ComputeAIShotData(GameplayManager.StateData data, Vector3 target, float strength, float lateralInput, bool willHit, float extraTime)
        {
            Vector3 start = data.otherBallPhysics.transform.position;
            // Stored before GetFlyingTime, which takes the shot height from lastDestination.y.
            lastDestination = target;
            // The animation is chosen first, because GetFlyingTime then reads the animation entry
            // at animId.
            data.otherPlayerShots.PrepareAnimBot(data, strength, target);
            Vector3 lateralForceBot;
            Vector3 finalTargetBot;
            float flyingTimeBot;
            bool directShotBot;
            float exitAngleBot;

            flyingTimeBot = GetFlyingTime(data, start, target, strength, lateralInput, ballPower, out lateralForceBot, out exitAngleBot, out directShotBot, out lastShotTarget, out finalTargetBot);

            // High shots with a long flight, over 1.3 s and a target above 2, skip the wall test.
            bool reverseShot = flyingTimeBot > 1.3f && target.y > 2.0f;
            if (data.useWall && (willHit) && !reverseShot)
            {
                RaycastHit wallHit;
                Vector3 d = target - start;
                float dists = d.magnitude;

                Vector3 originalWallPos = data.wallManager.wallTransform.position;

                // Mini games time the wall with TimeManager.time, and matches use the match clock.
                float futureTime = data.gameType == GameplayManager.GameType.MiniGame ? TimeManager.time : Manager<GameplayManager>.Get().GetMatchTime();
                // Time offset at which the wall is met: the flight time scaled by 5.5 over the
                // distance to the final target, plus 0.7 and extraTime. For example, a distance of
                // 22 and a flight of 1.0 give 0.25 + 0.7 = 0.95 s before extraTime.
                float futureTimeOffset = (5.5f / (finalTargetBot - start).magnitude) * flyingTimeBot + 0.7f + extraTime;

                // The wall is moved to where it will be at that time, and restored after the test.
                data.wallManager.wallTransform.position = data.wallManager.wall.GetFutureWallWorldPosition(futureTimeOffset + futureTime);

                // The cast radius is 1.5 times the scaled ball radius, which turns near misses
                // into hits. It runs only along the straight line to the target.
                if (Physics.SphereCast(start, Soccer.ballRadius * data.otherBallPhysics.transform.localScale.x * 1.5f, d / dists, out wallHit, dists, (int)data.ballPhysics.wallMask))
                {
                    Transform wallTrans = wallHit.collider.transform.parent;
                    Transform barrierTrans = wallHit.collider.transform;
                    // dir records which side of the barrier center, in x, the hit point lies on: 1
                    // for the smaller-x side and −1 otherwise.
                    int dir = wallHit.point.x - barrierTrans.position.x < 0 ? 1 : -1;
                    int leftestDx = -1;
                    float leftest = 0.0f;
                    int rightestDx = -1;
                    float rightest = 0.0f;
                    // Finds the nearest active sibling barrier on each side in x: leftest is the
                    // smallest positive offset and rightest the largest negative one. Both start
                    // at 0, so the abs < 0.005 test lets the first candidate on each side in.
                    for (int i = 0; i < wallTrans.childCount; i++)
                    {
                        Transform trans = wallTrans.GetChild(i);
                        float diff = (trans.position.x - barrierTrans.position.x);
                        if (trans != barrierTrans && trans.gameObject.activeInHierarchy)
                        {
                            if (diff < leftest || Math.Abs(leftest) < 0.005f)
                            {
                                if (diff > 0)
                                {
                                    leftestDx = i;
                                    leftest = diff;
                                }
                            }
                            if (diff > rightest || Math.Abs(rightest) < 0.005f)
                            {
                                if (diff < 0)
                                {
                                    rightestDx = i;
                                    rightest = diff;
                                }
                            }
                        }
                    }

                    // A random clearance of 0.55 to 0.7 units beyond the barrier varies the bot's
                    // aim between shots.
                    float barrierWidth = UnityEngine.Random.Range(0.55f, 0.7f);

                    Transform leftBarrierTransform = null;
                    Transform rightBarrierTransform = null;

                    float distanceToLeftBarrier = 0.0f;
                    float distanceToRightBarrier = 0.0f;

                    if (leftestDx != -1)
                    {
                        leftBarrierTransform = wallTrans.GetChild(leftestDx);
                        distanceToLeftBarrier = Vector3.Distance(barrierTrans.position, leftBarrierTransform.position);
                    }

                    if (rightestDx != -1)
                    {
                        rightBarrierTransform = wallTrans.GetChild(rightestDx);
                        distanceToRightBarrier = Vector3.Distance(barrierTrans.position, rightBarrierTransform.position);
                    }


                    Vector3 targetPos = Vector3.zero;

                    // Aims past the barrier along its right axis when dir is −1 or the
                    // negative-side neighbour is closer than 0.75. If both neighbours are that
                    // close, it aims beside the positive-side neighbour instead. When dir is 1,
                    // the clearance grows by 1.5 times the hit's x offset.
                    if (dir == -1 || (rightestDx != -1 && Mathf.Abs(distanceToRightBarrier) < 0.75f))
                    {
                        if (dir == 1)
                        {
                            barrierWidth += Mathf.Abs(wallHit.point.x - barrierTrans.position.x) * 1.5f;
                        }

                        if (leftestDx == -1)
                        {
                            targetPos = barrierTrans.position + barrierTrans.right * barrierWidth;
                        }
                        else if (Mathf.Abs(distanceToLeftBarrier) > 0.75f)
                        {
                            targetPos = barrierTrans.position + barrierTrans.right * barrierWidth;
                        }
                        else if (rightestDx != -1 && Mathf.Abs(distanceToRightBarrier) < 0.75f)
                        {
                            targetPos = leftBarrierTransform.position + leftBarrierTransform.right * barrierWidth;
                        }
                    }

                    // Mirror case along the negative right axis. When both cases apply, this one
                    // runs last and its targetPos is the one kept.
                    if (dir == 1 || (leftestDx != -1 && Mathf.Abs(distanceToLeftBarrier) < 0.75f))
                    {
                        if (dir == -1)
                        {
                            barrierWidth += Mathf.Abs(barrierTrans.position.x - wallHit.point.x) * 1.5f;
                        }

                        if (rightestDx == -1)
                        {
                            targetPos = barrierTrans.position - barrierTrans.right * barrierWidth;
                        }
                        else if (Mathf.Abs(distanceToRightBarrier) > 0.75f)
                        {
                            targetPos = barrierTrans.position - barrierTrans.right * barrierWidth;

                        }
                        else if (leftestDx != -1 && Mathf.Abs(distanceToLeftBarrier) < 0.75f)
                        {
                            targetPos = rightBarrierTransform.position - rightBarrierTransform.right * barrierWidth;

                        }
                    }

                    // A ray from the ball toward the gap is cut by a plane parallel to ballPlane
                    // through the final target, so the aim point lies at the goal's depth. Its
                    // height is then copied from the final target.
                    LinePlaneIntersection(out lastShotTarget,
                        data.otherBallPhysics.transform.position,
                        (targetPos - start).normalized,
                        ballPlane.normal, finalTargetBot);
                    lastShotTarget.y = finalTargetBot.y;

                    Vector3 wallHitToTarget = finalTargetBot - lastShotTarget;
                    float wallHitToTargetDist = wallHitToTarget.magnitude;

                    Vector3 wallHitToTargetUnit = wallHitToTarget / wallHitToTargetDist;
                    // Constant sideways acceleration that takes the ball from the gap aim to the
                    // final target within the flight time, from d = ½·a·t². A 1.0 gap over a 1.0 s
                    // flight needs 2.0.
                    Vector3 finalLateralForce = wallHitToTargetUnit * (wallHitToTargetDist / (0.5f * flyingTimeBot * flyingTimeBot));

                    lateralForceBot = finalLateralForce;
                }
                else
                {
                    // No barrier in the way: the shot aims straight at target with no curve.
                    lastShotTarget = finalTargetBot = target;
                    lateralForceBot = Vector3.zero;
                }
                data.wallManager.wallTransform.position = originalWallPos;
            }

            // Recorded with the ball's current position as the start and no interpolation offset.
            lastShot = new ShotData
            {
                distance = currDistance,
                positionIndex = shotStartPosition.index,
                start = start,
                target = lastShotTarget,
                lateralForce = lateralForceBot,
                flyingTime = flyingTimeBot,
                exitAngle = exitAngleBot,
                strength = strength,
                directShot = directShotBot,
                finalTarget = finalTargetBot,
                ballInterpolationOffset = Vector3.zero,
                isSpecial = (animId > 1),
            };


        }

		/// <summary>
		/// Predicts whether the ball, launched from startPos with its current velocity and constant
		/// acceleration, overlaps the wall when it reaches the wall plane. It solves distance + v·t
		/// + ½·a·t² = 0 along the wall normal for the crossing time. It then moves the wall to its
		/// position at that time plus delay and input lag, tests an overlap sphere of the ball's
		/// scaled radius, and restores the wall. It returns false when the wall is hidden.
		/// </summary>
		public bool CheckFutureWallCollsion(GameplayManager.StateData stateData, global::Soccer.Ball.BallPhysics ball, Vector3 startPos,float delay)
		{
			if(stateData.wallManager.showWall)
			{
				// predict column position at given time
				Vector3 wallNormal = stateData.wallManager.wallTransform.rotation * Vector3.forward;
				Plane wallPlane = new Plane (wallNormal, stateData.wallManager.wallTransform.position);

				Vector3 velocity = ball.GetVelocity ();
				Vector3 acceleration = ball.GetConstantAcceleration ();

				// Only the horizontal parts of velocity and acceleration along the normal are
				// used.
				float dotVs = wallNormal.x * velocity.x + wallNormal.z * velocity.z;
				float dotAs = wallNormal.x * acceleration.x + wallNormal.z * acceleration.z;
				float distance = wallPlane.GetDistanceToPoint (startPos);

				float delta = 0.0f;
				// With negligible acceleration the equation is linear, t = −distance / v. For
				// example, a distance of 10 and v of −20 give 0.5 s.
				if (Mathf.Abs (dotAs) < 0.00001f) {
					delta -= (distance / dotVs);
				} else {
					// The quadratic roots are t = −v/a ± sqrt((v/a)² − 2·distance/a).
					float q = dotVs / dotAs;
					float q2 = q * q;
					float q3 = 2.0f * distance / dotAs;
					float q4 = Mathf.Sqrt (q2 - q3);
					float r = -q + q4;
					float r2 = -q - q4;

					// Prefers a root that is not negative, and takes the earlier one when both are
					// not negative.
					if (r < 0.0f) {
						delta += r2;
					} else if (r2 < 0.0f) {
						delta += r;
					} else {
						delta += Mathf.Min (r, r2);
					}
				}


				Vector3 posBall = ball.GetFuturePositionInTimeUnClamped (delta);
				// The wall time is the match time plus the crossing time, the given delay and the
				// input lag.
				Vector3 posWall = stateData.wallManager.wall.GetFutureWallWorldPosition(Manager<GameplayManager>.Get().GetMatchTime() + delta + delay + stateData.inputLag);
				Vector3 oldPosWall = stateData.wallManager.wallTransform.position;

				stateData.wallManager.wallTransform.position = posWall;

				// Any collider on the ball's wall mask within the ball's scaled radius counts as a
				// hit.
				Collider[] cols = Physics.OverlapSphere(posBall, Soccer.ballRadius * ball.transform.localScale.x, (int)ball.wallMask);


				stateData.wallManager.wallTransform.position = oldPosWall;
				return cols.Length > 0;
			}
			return false;
		}

        /// <summary>
        /// Computes a bot shot from start to target and returns its flight time; the value named
        /// vel is used as a time in ½·a·t². It clamps the aim to the goal and normalises the shot
        /// distance across the goal. It maps strength to a time between speedMin and speedMax from
        /// the AI's stats, adds the lateral curve, and returns the curve, exit angle, direct-shot
        /// flag and both targets through out parameters. It reads animId, currDistance,
        /// shotStartPosition and the planes, so PrepareNewShot and an animation choice must come
        /// first.
        /// </summary>
        public float GetFlyingTime(GameplayManager.StateData data, Vector3 start, Vector3 target, float strength, float lateralInput, int ballPower, out Vector3 lateralForce, out float exitAngle, out bool directShot, out Vector3 shotTarget, out Vector3 finalTarget)
        {
            bool isPenaltyMode = data.gameType == GameplayManager.GameType.PenaltyKicks || (data.gameType == GameplayManager.GameType.MiniGame && data.miniGameData.minigameType == GameplayManager.MiniGameType.Goalkeeper);
            Soccer.ShotAnim anim = isPenaltyMode ? Soccer.shotAnimationsPenalty[animId] : Soccer.shotAnimations[animId];
            Vector3 s = start;
            Vector3 t = target;

            Vector3 gd = t - s;
            gd.y = 0.0f;
            gd.Normalize();

            float distanceMin, distanceMax;
            // aiEnabled true skips the human aim correction.
            ClampDirection(data.goalCenter, ref gd, out distanceMin, out distanceMax,true);
            float distance;
            Ray r = new Ray(s, gd);
            goalPlane.Raycast(r, out distance);

            // Near 0 toward the closer post and near 1 toward the farther one.
            float scale = (distance - distanceMin) / (distanceMax - distanceMin);
            float speedMin, speedMax;


            ShotsUtils.GetPerfectTouchSpeed(data.gameType, currDistance, anim, shotStartPosition.index, scale, data.otherPlayerAI.powerBallStat, data.otherPlayerAI.curveBallStat, data.otherPlayerAI.accuracyBallStat, out speedMin, out speedMax, 0.0f);

            // Strength 1 gives speedMin, the shortest flight, and strength 0 gives speedMax;
            // values outside 0..1 are clamped. For example, speedMin 0.8, speedMax 1.4 and
            // strength 0.75 give 0.95.
            float vel = Mathf.Lerp(speedMin, speedMax, 1.0f - Mathf.Clamp01(strength));

            float deltaSpeed = speedMax - speedMin;
            float deltaSpeedActual = vel - speedMin;
            // With the example above, this gives 25.
            speedPercent = (deltaSpeedActual * 100.0f) / deltaSpeed;

            // Lateral input is scaled by lateralInputPower before use.
            float lateralForceMagnitude = ShotsUtils.GetLateralForce(data.otherPlayerAI.curveBallStat, data.gameType, anim, lateralInput * Soccer.lateralInputPower, distance, vel, currDistance);

            {
                // For the curved path, dy is the sideways bulge ½·a·t², and Dx approximates the
                // longer path as two legs to the bulge point. The time grows by Dx / distance and
                // then stays inside the speed range. For example, distance 20 and dy 3 give Dx =
                // 2·sqrt(100 + 9) ≈ 20.88, so the time is multiplied by 1.044.
                float dy = 0.5f * lateralForceMagnitude * vel * vel;

                float Dx = 2.0f * Mathf.Sqrt(0.25f * distance * distance + dy * dy);
                vel *= (Dx / distance);
                vel = Mathf.Clamp(vel, speedMin, speedMax);

                dy = 0.5f * lateralForceMagnitude * vel * vel;
            }



            directShot = false;

            // Horizontal unit vector across the shot, perpendicular to ballPlane's normal. The
            // lateral force acts along it.
            Vector3 frontDir = Vector3.Cross(ballPlane.normal, Vector3.up).normalized;

            finalTarget = r.GetPoint(distance);

            // shotTarget is finalTarget moved back by the curve's full sideways travel, so the
            // lateral force carries the ball from one to the other.
            shotTarget = finalTarget - frontDir * (0.5f * lateralForceMagnitude * vel * vel);

            // The shot height comes from lastDestination, which ComputeAIShotData set to the
            // target.
            float h = lastDestination.y; 
            float exitAngleA, exitAngleB;
            ShotsUtils.GetExitAngles(data.gameType, currDistance, anim, h, out exitAngleA, out exitAngleB);

            // The shortest flight takes exitAngleB and the longest takes exitAngleA.
            exitAngle = Mathf.Lerp(exitAngleB, exitAngleA, Mathf.InverseLerp(speedMin, speedMax, vel));

            finalTarget.y = shotTarget.y = h;

                float directShotHeight = ConfigurationManager.Instance.GetParsedHeightForDirectShot(data.gameType);
                // Targets lower than the configured direct-shot height above the start are
                // flattened to the start height, and the flight time is lengthened by
                // directShotSlowdown. A configured height of 0 or less turns this off.
                if (directShotHeight > 0.0f && (h - start.y) < directShotHeight)
                {
                    finalTarget.y = shotTarget.y = start.y;
                    vel *= (1.0f + Soccer.directShotSlowdown);
                    directShot = true;
                }

            lateralForce = frontDir * lateralForceMagnitude;

            return vel;
        }

        /// <summary>
        /// Longest flight time for the current distance and node with this player's ball stats, at
        /// scale 1. Penalty kicks use the penalty table, and animId is clamped into the table that
        /// is read.
        /// </summary>
        public float GetMaxFlyingTime(GameplayManager.StateData data)
        {
            Soccer.ShotAnim anim = data.gameType == GameplayManager.GameType.PenaltyKicks ? Soccer.shotAnimationsPenalty[Mathf.Min(animId, Soccer.shotAnimationsPenalty.Length - 1)] : Soccer.shotAnimations[Mathf.Min(animId, Soccer.shotAnimations.Length - 1)];
            float speedMin;
            float speedMax;

							
			ShotsUtils.GetPerfectTouchSpeed(data.gameType, currDistance, anim, shotStartPosition.index, 1.0f, ballPower, ballCurve, ballAccuracy, out speedMin, out speedMax, 0.0f);

            return speedMax;
        }

        /// <summary>
        /// Shortest flight time with the same inputs. Here animId is used without clamping.
        /// </summary>
        public float GetMinFlyingTime(GameplayManager.StateData data)
        {
            Soccer.ShotAnim anim = data.gameType == GameplayManager.GameType.PenaltyKicks ? Soccer.shotAnimationsPenalty[animId] : Soccer.shotAnimations[animId];
            float speedMin;
            float speedMax;

							
			ShotsUtils.GetPerfectTouchSpeed(data.gameType, currDistance, anim, shotStartPosition.index, 1.0f, ballPower, ballCurve, ballAccuracy, out speedMin, out speedMax, 0.0f);

            return speedMin;
        }

        /// <summary>
        /// Turns the last swipe into lastShot for the local player. The swipe's end point is
        /// projected through the ball plane to the goal or the ground, corrected for where the
        /// touch began relative to the ball, and clamped toward the goal. The shot then gets a
        /// flight time from the swipe's duration and length, a height from its vertical extent,
        /// curve from lateral input, and mode-specific offsets such as auto aim, wind and accuracy
        /// scatter. Shots outside practice also fill RefereeAdditionalData.
        /// </summary>
        public void ComputeShotData(GameplayManager.StateData stateData, global::Soccer.Ball.BallPhysics ball = null)
        {
            if (!stateData.isPractice)
            {
                RefereeAdditionalData.LastRefereeAdditionalData = new RefereeAdditionalData();
                RefereeAdditionalData.LastRefereeAdditionalData.gameType = stateData.gameType;
                // With no current ball, id 5000 and level 1 are recorded.
                RefereeAdditionalData.LastRefereeAdditionalData.ballId = Manager<BallsManager>.Get().CurrentBall != null ? Manager<BallsManager>.Get().CurrentBall.ID : 5000;
                RefereeAdditionalData.LastRefereeAdditionalData.ballLevel = Manager<BallsManager>.Get().CurrentBall != null ? Manager<BallsManager>.Get().CurrentBall.Level : 1;
            }

            Camera cam = stateData.cameraManager.cam;


            PlayerInputs.TouchData inputData = stateData.playerInputs.lastTouch;
            // An explicit ball argument overrides the state's ball.
            global::Soccer.Ball.BallPhysics ballPhysics = ball == null ? stateData.ballPhysics : ball;

            Vector3 ballHistoryPosition = ballPhysics.GetHistoryPositionInTime(inputData.duration);

            // With physics on, the ball position from its history over the swipe's duration is
            // used. A zero history result falls back to the live position.
            Vector3 ballPosition = ballPhysics.physicsEnabled ? ((ballHistoryPosition == Vector3.zero) ? ballPhysics.transform.position : ballHistoryPosition) : ballPhysics.transform.position;


            // The start point is the local striker's position raised by the ball radius.
            Vector3 startPoint = stateData.playerShots.striker.position + Vector3.up * Soccer.ballRadius;

            // Screen offset from where the touch began to the ball's screen point. Adding it to
            // the touch start gives a ray through the ball.
            Vector2 screenOffset = cam.WorldToScreenPoint(ballPosition) - (Vector3)inputData.startPostion;

            Ray sr = cam.ScreenPointToRay(inputData.startPostion + screenOffset);
            Ray er = cam.ScreenPointToRay(inputData.endPosition);

            float startDistance;
            ballPlane.Raycast(sr, out startDistance);
            Vector3 sw = sr.GetPoint(startDistance);

            // Gap between the ball and its own screen projection on ballPlane. Subtracting it from
            // the end hit keeps a swipe that began off the ball from shifting the aim.
            Vector3 ballShotOffset = sw - ballPosition;

            float diff;
            bool intersectsBallPlane = ballPlane.Raycast(er, out diff);

            Vector3 ew = er.GetPoint(diff);

            Vector3 shotDwithCorrecion = ew - ballShotOffset;

            // Re-casts from the camera through the corrected point, so the aim can continue past
            // ballPlane to the goal.
            Ray ewer = new Ray(er.origin, (shotDwithCorrecion - er.origin).normalized);

            float fieldDistance;
            bool intersectsField = fieldPlane.Raycast(ewer, out fieldDistance);

            float goalDistance;
            goalPlane.Raycast(ewer, out goalDistance);
            // The aim stops at the ground when the ray meets it before the goal plane.
            Vector3 target = ewer.GetPoint(intersectsField ? Mathf.Min(fieldDistance, goalDistance) : goalDistance);

            lastDestination = target;
            if (!stateData.isPractice)
            {
                RefereeAdditionalData.LastRefereeAdditionalData.lastDestination = lastDestination;
            }
            Vector3 d = target - ballPosition;
            d.y = 0.0f;
            d.Normalize();

            float distanceMin, distanceMax;
            // aiEnabled false lets the UseCorrection offsets apply.
            ClampDirection(stateData.goalCenter, ref d, out distanceMin, out distanceMax,false);
            float distance;
            Ray r = new Ray(ballPosition, d);

            goalPlane.Raycast(r, out distance);

            float scale = (distance - distanceMin) / (distanceMax - distanceMin);
            float speedMin;
            float speedMax;
            // Swipe score: 0.3 / duration. Swipes under 0.3 s add twice the length plus 0.038 per
            // unit of lateral input, and lengths under 0.7 multiply the score by 0.85. For
            // example, duration 0.2, length 1.0 and lateral 50 give 1.5 + 2.0 + 1.9 = 5.4.
            float modifier = 0.3f / inputData.duration;

            if (inputData.duration < 0.3f)
            {
                modifier += (inputData.length) * 2.0f;
                modifier += Mathf.Abs(inputData.lateralInput) * 0.038f;
            }
            if (inputData.length < 0.7f)
            {
                modifier *= 0.85f;

            }

            // Upper bound of the score: 9.54, or 9.5 in default modes. Screens over 5 inches lose
            // 0.5 per extra inch, so a 6-inch screen gives 9.0 in default modes. On other screens,
            // a swipe longer than 0.3 s is capped at 2.0.
            float maxOffset = 9.54f;
            if (stateData.gameType == GameplayManager.GameType.Default || (stateData.gameType == GameplayManager.GameType.MiniGame && stateData.miniGameType == GameplayManager.MiniGameType.Default))
            {
                maxOffset = 9.5f;
            }
            float minOffset = 0.73f;

            if (InputUtils.screenInches > 5.0f)
            {
                maxOffset -= (InputUtils.screenInches - 5.0f) * 0.5f;
            }
            else if (inputData.duration > 0.3f)
            {
                maxOffset = 2.0f;
            }

            modifier = Mathf.Clamp(modifier, minOffset, maxOffset);
            // Normalised score. The example 5.4 with bounds 0.73 and 9.5 gives (5.4 − 0.73) / 8.77
            // ≈ 0.53. PrepareAnim then treats scores above 0.8 as fast kicks.
            float scale2 = (modifier - minOffset) / (maxOffset - minOffset);

            PrepareAnim(stateData, out animId, scale2);

            // Keeps the id inside the table that the animation entry is read from just below.
            if (stateData.gameType == GameplayManager.GameType.PenaltyKicks)
            {
                animId = Mathf.Clamp(animId, 0, Soccer.shotAnimationsPenalty.Length - 1);
            }
            else
            {
                animId = Mathf.Clamp(animId, 0, Soccer.shotAnimations.Length - 1);
            }

            Soccer.ShotAnim anim = stateData.gameType == GameplayManager.GameType.PenaltyKicks ? Soccer.shotAnimationsPenalty[animId] : Soccer.shotAnimations[animId];

            // The call supplies speedMin and speedMax for this distance, node, place across the
            // goal and ball stats.
            float vel = ShotsUtils.GetPerfectTouchSpeed(stateData.gameType, currDistance, anim, shotStartPosition.index, scale, ballPower, ballCurve, ballAccuracy, out speedMin, out speedMax, inputData.lateralInput);


            float vel2 = Mathf.Clamp((vel * speedMin) / inputData.speed, speedMin, speedMax);


            // Flight time falls as the score rises: score 0 gives speedMax and score 1 gives
            // speedMin. The speedPercent below is therefore 100·(1 − score), about 47 for a score
            // of 0.53.
            vel2 = Mathf.Lerp(speedMax, speedMin, scale2);

			float btss = (speedMax - speedMin);
			float btssa = (vel2 - speedMin);
			speedPercent = (btssa * 100.0f) / btss;

            {
                float vel3 = vel2;
                // dy keeps only a negative screen offset, in world units. When it is above −0.65,
                // the offset is also removed from the swipe's vertical length before that length
                // becomes a height.
                float dy = Math.Min(screenOffset.y * InputUtils.screenToUnits, 0.0f);
				
                if (!stateData.isPractice)
                {
                    RefereeAdditionalData.LastRefereeAdditionalData.adjustYval = dy;
                    RefereeAdditionalData.LastRefereeAdditionalData.screenToUnits = InputUtils.screenToUnits;
                    RefereeAdditionalData.LastRefereeAdditionalData.screenInches = InputUtils.screenInches;
                    RefereeAdditionalData.LastRefereeAdditionalData.screenSize = new Vector2(Screen.width, Screen.height);

                }

                float exitAngle, distanceToDest;
                float shotHeight = ShotsUtils.GetShotHeight(stateData.gameType, currDistance, inputData.endPosition.y - inputData.startPostion.y - (dy > -0.65f ? screenOffset.y : 0));
                // Panenka kicks are lifted to a height of at least 1.3.
                if (anim.specialMove == Soccer.specialMoves.panenka)
                    shotHeight = Mathf.Max(1.3f, shotHeight);
                ShotsUtils.GetExitAngles(stateData.gameType, currDistance, anim, shotHeight, out exitAngle, out distanceToDest);

                // The exit angle blends between the two outputs by where the flight time lies in
                // the speed range.
                float exitAngle2 = Mathf.Lerp(distanceToDest, exitAngle, Mathf.InverseLerp(speedMin, speedMax, vel3));

                int curvature = ballCurve;
                          
                // The lateral force is divided by the time squared, so ½·magnitude·t² below equals
                // half the returned force. The factor below trims it for fast, strongly curved
                // swipes.
                float magnitude = ShotsUtils.GetLateralForce(curvature, stateData.gameType, anim, inputData.lateralInput, distance, vel3, currDistance) / vel3 / vel3;

                //Lateral movement decrease depending on how fast the swipe is.
                float factor = 0.0f;
                float normalizedfactor = 0.0f;
                // Applies only for lateral input above 40 in size: factor = Lerp(0, 0.55, (30 −
                // speedPercent) / 15), less 0.035 per curve point, floored at 0. Mathf.Lerp clamps
                // its t, so factor first stays within 0..0.55. For example, speedPercent 15 and
                // curve 3 give 0.55 − 0.105 = 0.445, keeping 55.5% of the curve. A speedPercent of
                // 30 or more gives no cut.
                if (Mathf.Abs(inputData.lateralInput) > 40)
                {
                    normalizedfactor = (100.0f - speedPercent-(70.0f)) / 15.0f;
                    Mathf.Clamp01(normalizedfactor);
                    factor = Mathf.Lerp(0.0f, 0.55f, normalizedfactor);

                    factor = factor - curvature*0.035f;
                    if (factor <= 0)
                    {
                        factor = 0.0f;
                    }
                }

                    magnitude *= (1.0f - factor);

                float yOffset = 0.5f * magnitude * vel3 * vel3;

                bool directShot = false;

                Vector3 frontDir = Vector3.Cross(ballPlane.normal, Vector3.up).normalized;

                Vector3 finalTarget = r.GetPoint(distance);
                // shotTarget sits back from finalTarget by the curve's sideways travel, as in
                // GetFlyingTime.
                Vector3 shotTarget = finalTarget - frontDir * yOffset;

                shotTarget.y = finalTarget.y = shotHeight;

                float directShotHeight = ConfigurationManager.Instance.GetParsedHeightForDirectShot(stateData.gameType);
                // Same direct-shot rule as GetFlyingTime, measured from the ball's height.
                if (directShotHeight > 0.0f && shotTarget.y - ballPosition.y < directShotHeight)
                {
                    shotTarget.y = finalTarget.y = ballPosition.y;
                    vel3 *= (1.0f + Soccer.directShotSlowdown);
                    directShot = true;
                }

                Vector3 autoAimOffset = Vector3.zero;



                // Default modes add the targets manager's auto-aim offset to shotTarget. The
                // offset is looked up at the match time plus the flight time and the impact time
                // of the normal or fast kick, about when the ball arrives.
                if (stateData.gameType == GameplayManager.GameType.Default || (stateData.gameType == GameplayManager.GameType.MiniGame && stateData.miniGameType == GameplayManager.MiniGameType.Default))
                {
                    double anim3 = (Soccer.shotAnimations[IsFastShot(1.0f - Mathf.InverseLerp(speedMin, speedMax, vel3)) ? 1 : 0].impactTime);

                    autoAimOffset = stateData.targetsManager.GetAutoAimOffset(finalTarget, ballAccuracy, Manager<GameplayManager>.Get().GetMatchTime() + (float)vel3 + (float)anim3);
                    shotTarget += autoAimOffset;
						// Wind shifts both targets by windAcceleration × 0.6 × windDir.
						if (stateData.miniGameData.useWind)
						{
							Vector3 windVector = stateData.ballPhysics.windDir * 0.6f;
							shotTarget += stateData.ballPhysics.windAcceleration * windVector; 
							finalTarget += stateData.ballPhysics.windAcceleration * windVector; 
						}
                    if (!stateData.isPractice)
                    {
                        RefereeAdditionalData.LastRefereeAdditionalData.autoAimOffset = autoAimOffset;
                    }
                }
                else if (stateData.gameType == GameplayManager.GameType.MiniGame && stateData.miniGameType == GameplayManager.MiniGameType.Crossbar)
                {
                    // The Crossbar mini game asks its own manager for the auto-aim offset, timed
                    // the same way.
                    double anim3 = (Soccer.shotAnimations[IsFastShot(1.0f - Mathf.InverseLerp(speedMin, speedMax, vel3)) ? 1 : 0].impactTime);

                    autoAimOffset = Manager<CrossbarChallengeManager>.Get().GetAutoAimOffset(finalTarget, ballAccuracy, Manager<GameplayManager>.Get().GetMatchTime() + (float)vel3 + (float)anim3);
                    shotTarget += autoAimOffset;
                }
                else if (stateData.gameType == GameplayManager.GameType.MiniGame && stateData.miniGameType == GameplayManager.MiniGameType.BoxTakedown)
                {
                    if (stateData.miniGameData.useWind)
                    {
                        Vector3 windVector = stateData.ballPhysics.windDir * 0.6f;
                        shotTarget += stateData.ballPhysics.windAcceleration * windVector; 
                        finalTarget += stateData.ballPhysics.windAcceleration * windVector;
                    }
                }
                else if (Manager<LuckyShotManager>.Get().ChallengeOnGoing)
                {
                    // LuckyShot adds wind, scaled by 0.85 for fast shots with speedPercent of 20
                    // or less, to store ShotWithOffset. The wind is then taken off again, so
                    // lastShot and ShotWithForce carry no wind.
                    Vector3 windVector = Manager<LuckyShotManager>.Get().WindDir;
                    float windForce = Manager<LuckyShotManager>.Get().WindAcceleration;

                    bool isFastShot = Mathf.Max(100.0f - speedPercent, 0.0f) >= 80.0f;
                    if (isFastShot)
                    {
                        windForce *= 0.85f;
                    }
                    Manager<LuckyShotManager>.Get().isFastShot = isFastShot;
                    shotTarget += windForce * windVector;
                    finalTarget += windForce * windVector;
                    RealSpeed = Manager<GameplayManager>.Get().calculateSpeed(speedPercent, true, stateData);
                    Manager<LuckyShotManager>.Get().ShotWithOffset = new ShotData
                    {
                        distance = currDistance,
                        positionIndex = shotStartPosition.index,
                        start = startPoint,
                        target = shotTarget,
                        lateralForce = frontDir * magnitude,
                        flyingTime = vel3,
                        exitAngle = exitAngle2,
                        strength = 1.0f - Mathf.InverseLerp(speedMin, speedMax, vel3),
                        directShot = directShot,
                        finalTarget = finalTarget,
                        speed = RealSpeed,
						ballInterpolationOffset = Vector3.zero,
                        isSpecial = (animId > 1),
                    };

                    shotTarget -= windForce * windVector;
                    finalTarget -= windForce * windVector;
                }
                else
                {
                    #region SkillPath Modifications 
                    {
                        // Other modes scatter the target by a random 0.368–0.52 sideways and
                        // 0.158–0.25 up or down, scaled by accLevel from ballAccuracy. Accuracy 1,
                        // or any value not listed, keeps 1.0, and accuracy 10 removes the scatter.
                        // For example, accuracy 4 gives accLevel 0.65 and a sideways scatter of
                        // 0.239–0.338.
                        float offsetX = UnityEngine.Random.Range(0.368f, 0.52f);
                        float offsetY = UnityEngine.Random.Range(0.158f, 0.25f);

                        float accLevel = 1.0f;
                        float rangeX = 0.0f;
                        float rangeY = 0.0f;
                        switch (ballAccuracy)
                        {
                            case 2:
                                accLevel = 0.85f;
                                break;
                            case 3:
                                accLevel = 0.74f;
                                break;
                            case 4:
                                accLevel = 0.65f;
                                break;
                            case 5:
                                accLevel = 0.54f;
                                rangeX = 0.04f;
                                rangeY = 0.03f;
                                break;
                            case 6:
                                accLevel = 0.44f;
                                rangeX = 0.09f;
                                rangeY = 0.06f;
                                break;
                            case 7:
                                accLevel = 0.31f;
                                rangeX = 0.19f;
                                rangeY = 0.11f;
                                break;
                            case 8:
                                accLevel = 0.19f;
                                rangeX = 0.27f;
                                rangeY = 0.14f;
                                break;
                            case 9:
                                accLevel = 0.09f;
                                rangeX = 0.345f;
                                rangeY = 0.195f;
                                break;
                            case 10:
                                accLevel = 0.0f;
                                rangeX = 0.435f;
                                rangeY = 0.245f;
                                break;
                        }

                        // Very fast shots, with 100 − speedPercent of at least 85, scatter more.
                        // At 90 the level is multiplied by 1 + 90·0.0056 = 1.504.
                        float speedPercentChange = (100.0f - speedPercent);
                        if (speedPercentChange >= 85.0f)
                            accLevel *= 1 + speedPercentChange * 0.0056f;

                        // Player level 20 and above adds 5% more scatter, and levels 12 to 19 add
                        // 3%.
                        if (PlayerData.Instance.userData.level >= 20)
                        {
                            accLevel *= 1.05f;
                        }
                        else if (PlayerData.Instance.userData.level >= 12)
                        {
                            accLevel *= 1.03f;
                        }

                        offsetX *= accLevel;
                        offsetY *= accLevel;

                        // Each axis gets an independent random sign, each sign for 50 of the 100
                        // values.
                        float sx = UnityEngine.Random.Range(0, 100) >= 50 ? 1 : -1;
                        float sy = UnityEngine.Random.Range(0, 100) >= 50 ? 1 : -1;

                        // Direct shots keep their height and scatter 11% further sideways.
                        if (directShot)
                        {
                            offsetY = 0;
                            offsetX *= 1.11f;
                        }

                        shotTarget += new Vector3(offsetX * sx, offsetY * sy);
                        finalTarget += new Vector3(offsetX * sx, offsetY * sy);

                        // Per-node limits. A target just past them in x, within rangeX, is pulled
                        // back inside. rangeX and rangeY are 0 below accuracy 5, which leaves
                        // these intervals empty.
                        float targetXRange = 3.5f;
                        float targetYRange = 3.5f;
                        float directShotYOffsetRange = 0.125f;

                        switch (shotStartPosition.index)
                        {
							case 0:
							targetXRange = targetYRange = 3.57f;
							directShotYOffsetRange = 0.1255f;
							break;
							case 1:
							targetXRange = 3.58f;
							targetYRange = 3.45f;
							directShotYOffsetRange = 0.117f;
							break;
							case 2:
							targetXRange = 3.45f;
							targetYRange = 3.58f;
							directShotYOffsetRange = 0.117f;
							break;
                        }

                        // On the negative-x side the interval starts at targetYRange, and on the
                        // positive side at targetXRange.
                        bool isInTargetXRange = (rangeX > 0.0f && finalTarget.x < 0.0f && Mathf.Abs(finalTarget.x) > targetYRange && Mathf.Abs(finalTarget.x) < targetYRange + rangeX)
                                                || (finalTarget.x > 0.0f && Mathf.Abs(finalTarget.x) > targetXRange && Mathf.Abs(finalTarget.x) < targetXRange + rangeX);

                        if (isInTargetXRange)
                        {
                            // Curve below 2 in size counts as none, and the rest is clamped to
                            // 0..7. Each unit pulls the target further in by
                            // directShotYOffsetRange. For example, node 1, x 3.7, accuracy 7 and
                            // curve 4 give 3.58 − 4·0.117 = 3.112, so the x of both targets scales
                            // by about 0.841.
                            float mx = magnitude;
                            if (Mathf.Abs(mx) < 2)
                            {
                                mx = 0;
                            }

                            mx = Mathf.Clamp(mx, 0, 7);

                            if (finalTarget.x < 0)
                            {
                                float scale3x = (targetYRange - Mathf.Abs(mx) * directShotYOffsetRange) / Mathf.Abs(finalTarget.x);

                                finalTarget.x *= scale3x;
                                shotTarget.x *= scale3x;
                            }
                            else
                            {
                                float scale3z = (targetXRange - Mathf.Abs(mx) * directShotYOffsetRange) / Mathf.Abs(finalTarget.x);

                                finalTarget.x *= scale3z;
                                shotTarget.x *= scale3z;
                            }
                        }

                        // Height limit of 2.187, or 2.285 for shots with 100 − speedPercent of 77
                        // or more. A target within rangeY above the limit and less than 4 from
                        // center in x is scaled down to the limit.
                        float maxHeight = 2.187f;
                        if (speedPercentChange >= 77)
                        {
                            maxHeight = 2.285f;
                        }

                        if (rangeY > 0.0f)
                        {
                            bool isInTargetZRange = Mathf.Abs(finalTarget.x) < 4
                                                       && finalTarget.y > maxHeight && finalTarget.y < maxHeight + rangeY;

                            if (isInTargetZRange)
                            {
                                float scale3y = maxHeight / finalTarget.y;

                                finalTarget.y *= scale3y;
                                shotTarget.y *= scale3y;
                            }
                        }
                    }
                    #endregion
                }

                // lastShotTarget and RealSpeed are set for every mode, and RealSpeed is copied
                // onto the local player's component too.
                lastShotTarget = shotTarget;
                RealSpeed = Manager<GameplayManager>.Get().calculateSpeed(speedPercent, true, stateData);

                stateData.playerShots.RealSpeed = RealSpeed;

                Manager<GameplayManager>.Get().ToggleTouchSpeed(true, true);
                if (Manager<LuckyShotManager>.Get().ChallengeOnGoing)
                {
                    if (Manager<LuckyShotManager>.Get().LuckyShotIngamePageRef != null)
                    {
                        Manager<LuckyShotManager>.Get().LuckyShotIngamePageRef.SetTouchSpeed(stateData.playerShots, true);
                    }
                }
                // strength stores 1 minus the flight time's place in the speed range, which
                // matches IsFastShot's scale.
                lastShot = new ShotData
                {
                    distance = currDistance,
                    positionIndex = shotStartPosition.index,
                    start = startPoint,
                    target = shotTarget,
                    lateralForce = frontDir * magnitude,
                    flyingTime = vel3,
                    exitAngle = exitAngle2,
                    strength = 1.0f - Mathf.InverseLerp(speedMin, speedMax, vel3),
                    directShot = directShot,
                    finalTarget = finalTarget,
                    speed = RealSpeed,
                    ballInterpolationOffset = Vector3.zero,
                    isSpecial = (animId > 1),
                };

                // LuckyShot keeps this windless copy as ShotWithForce.
                if (Manager<LuckyShotManager>.Get().ChallengeOnGoing)
                {
                    Manager<LuckyShotManager>.Get().ShotWithForce = lastShot;
                }

                // With usefakeshot set, start indexes 0, 1 and 2 replace lastShot with the
                // inspector's fixed values. Other indexes keep the computed shot.
                if (usefakeshot)
                {
                    if (shotStartPosition.index == 2)
                    {
                        lastShot = new ShotData
                        {
                            distance = currDistance,
                            positionIndex = shotStartPosition.index,
                            start = startPoint,
                            target = targetF2,
                            lateralForce = lateralForceF2,
                            flyingTime = flyingTimeF,
                            exitAngle = exitAngleF,
                            strength = strengthF,
                            directShot = false,
                            finalTarget = finalTargetF2,
                            ballInterpolationOffset = Vector3.zero
                        };
                    }

                    if (shotStartPosition.index == 0)
                    {
                        lastShot = new ShotData
                        {
                            distance = currDistance,
                            positionIndex = shotStartPosition.index,
                            start = startPoint,
                            target = targetF0,
                            lateralForce = lateralForceF0,
                            flyingTime = flyingTimeF,
                            exitAngle = exitAngleF,
                            strength = strengthF,
                            directShot = false,
                            finalTarget = finalTargetF0,
                            ballInterpolationOffset = Vector3.zero

                        };
                    }

                    if (shotStartPosition.index == 1)
                    {
                        lastShot = new ShotData
                        {
                            distance = currDistance,
                            positionIndex = shotStartPosition.index,
                            start = startPoint,
                            target = targetF1,
                            lateralForce = lateralForceF1,
                            flyingTime = flyingTimeF,
                            exitAngle = exitAngleF,
                            strength = strengthF,
                            directShot = false,
                            finalTarget = finalTargetF1,
                            ballInterpolationOffset = Vector3.zero
                        };

                    }
                }
            }
        }

        /// <summary>
        /// Index into shotAnimations or shotAnimationsPenalty, chosen by the PrepareAnim methods
        /// and read by PlayShot and the flight calculations.
        /// </summary>
        public int animId;
        [NonSerialized]
		public int ballAccuracy = 1;
        [NonSerialized]
		public int ballPower = 1;
        [NonSerialized]
		public int ballCurve = 1;
        [NonSerialized]
		public int ballFire = 1;
        /// <summary>
        /// Offsets returned by ShootPosition.PlacePlayer and passed back to GetPosition. They are
        /// refreshed each time the player is placed.
        /// </summary>
        float offsetAngle;
        float offsetDistance;


        /// <summary>
        /// Everything the ball flight needs for one shot. flyingTime is a time, and lateralForce is
        /// a constant sideways acceleration that moves the ball from target to finalTarget over
        /// that time. strength is 1 minus the time's place in the speed range.
        /// </summary>
        public struct ShotData
        {
            public Distance distance;
            public int positionIndex;
            public Vector3 start;
            public Vector3 target;
            public Vector3 lateralForce;
            public float flyingTime;
            public float exitAngle;
            public float strength;
            public bool directShot;
            public int speed; 
            public Vector3 ballInterpolationOffset; //this is used at client for moving the ball when lateral inputs changes
            public Vector3 finalTarget;
            /// <summary>
            /// Wall hit flag taken from a network shot. Local shots leave it at 0.
            /// </summary>
            public int willHitWall;
			public bool isSpecial;
        }

        /// <summary>
        /// Written by ComputeShotData, ComputeAIShotData or SetupLastShotFromNetwork, and read by
        /// the animation methods for head aiming.
        /// </summary>
        public ShotData lastShot;

        /// <summary>
        /// Steps this shooter one node along the ring in moveDirection between shots, and every so
        /// many moves advances the distance, keeping the index through ResetStartPosition. Wall
        /// games outside practice move only while NeedToMove or AINeedToMove is above zero;
        /// BoxTakedown returns to head; other modes move on every call. Each move picks the new
        /// node, leaves the old one and places the player on the new one, which refreshes the
        /// offsets.
        /// </summary>
        public void MoveToNextPosition(GameplayManager.StateData data, bool canChangeDistance = true)
        {
            int tmpNumberOfMovesWallMode = -1;
            bool needMove = false;
            bool isPlayerShot = Manager<GameplayManager>.Get().GetStateData().playerShots.playerId == playerId;
            if ((data.gameType == GameplayManager.GameType.Default || (data.gameType == GameplayManager.GameType.MiniGame && data.miniGameType == GameplayManager.MiniGameType.Default))
                && data.useWall && !data.isPractice)
            {
                    // Against the AI or in single player, the local shooter spends NeedToMove and
                    // the other shooter spends AINeedToMove.
                    if (data.aiEnabled || data.isSinglePlayer)
                    {
                        if (isPlayerShot)
                        {
                            if (NeedToMove > 0)
                            {
                                NeedToMove--;
                                // Near and Mid use hitsToMoveDiastInWallMode. At Far the count
                                // stays −1, which the incremented counter never equals, so the
                                // distance stops changing.
                                if (currDistance == Distance.Near)
                                {
                                    tmpNumberOfMovesWallMode = Soccer.hitsToMoveDiastInWallMode;
                                }
                                else if (currDistance == Distance.Mid)
                                {
                                    tmpNumberOfMovesWallMode = Soccer.hitsToMoveDiastInWallMode;
                                }
                                ShootPosition oldPos = shotStartPosition;
                                shotStartPosition = moveDirection ? shotStartPosition.next : shotStartPosition.prev;
                                if (canChangeDistance)
                                {
                                    // For example, with a count of 3 the third move resets the
                                    // counter and changes Near to Mid. ResetStartPosition then
                                    // finds the same index in the Mid group.
                                    if (tmpNumberOfMovesWallMode == ++movesCounter)
                                    {
                                        movesCounter = 0;
                                        currDistance = (Distance)(((int)currDistance + 1) % (int)Distance.Count);
                                        ResetStartPosition(data);
                                    }
                                }
                                // Removal comes after ResetStartPosition may have swapped the
                                // node, so the player leaves only the node it was standing on.
                                oldPos.RemovePlayer(playerId);
                                shotStartPosition.PlacePlayer(data, playerId, out offsetAngle, out offsetDistance);
                                if (GameManager.BotEnabled || data.isSinglePlayer)
                                    data.wallManager.ShowWallForBotMpMatch();
                            }
                        }
                        else if (AINeedToMove > 0)
                        {
                            AINeedToMove--;
                            switch (currDistance)
                            {
                                case Distance.Near:
                                    tmpNumberOfMovesWallMode = Soccer.hitsToMoveDiastInWallMode;
                                    break;
                                case Distance.Mid:
                                    tmpNumberOfMovesWallMode = Soccer.hitsToMoveDiastInWallMode;
                                    break;
                            }

                            ShootPosition oldPos = shotStartPosition;
                            shotStartPosition = moveDirection ? shotStartPosition.next : shotStartPosition.prev;
                            if (canChangeDistance)
                            {
                                if (tmpNumberOfMovesWallMode == ++movesCounter)
                                {
                                    movesCounter = 0;
                                    currDistance = (Distance)(((int)currDistance + 1) % (int)Distance.Count);
                                    ResetStartPosition(data);
                                }
                            }
                            oldPos.RemovePlayer(playerId);
                            shotStartPosition.PlacePlayer(data, playerId, out offsetAngle, out offsetDistance);
                        }
                    }
                    else
                    {
                        // In multiplayer both shooters move while NeedToMove is positive, but only
                        // the local shooter's call decrements it.
                        if (NeedToMove > 0)
                        {
                            if (isPlayerShot)
                                NeedToMove--;

                            needMove = true;
                            if (currDistance == Distance.Near)
                            {
                                tmpNumberOfMovesWallMode = Soccer.hitsToMoveDiastInWallMode;
                            }
                            else if (currDistance == Distance.Mid)
                            {
                                tmpNumberOfMovesWallMode = Soccer.hitsToMoveDiastInWallMode;
                            }
                        }

                        if (needMove)
                        {
                            ShootPosition oldPos = shotStartPosition;
                            shotStartPosition = moveDirection ? shotStartPosition.next : shotStartPosition.prev;
                            if (canChangeDistance)
                            {
                                if (tmpNumberOfMovesWallMode == ++movesCounter)
                                {
                                    movesCounter = 0;
                                    currDistance = (Distance)(((int)currDistance + 1) % (int)Distance.Count);
                                    ResetStartPosition(data);
                                }
                            }
                            oldPos.RemovePlayer(playerId);
                            shotStartPosition.PlacePlayer(data, playerId, out offsetAngle, out offsetDistance);
                            // Only the local shooter's move asks the server to set up the walls.
                            if (isPlayerShot)
                                ServerConnection.Instance.SetupWalls();
                        }

                        // The opponent is then moved onto the local player's node and distance
                        // when their start points from PrepareNewShot differ.
                        bool isOpponentInDifferentPosition = data.useWall
                            && !isPlayerShot
                            && data.playerShots.startPosition != data.otherPlayerShots.startPosition;
                        if (isOpponentInDifferentPosition)
                        {
                            ShootPosition oldPos = shotStartPosition;
                            shotStartPosition = data.playerShots.shotStartPosition;
                            currDistance = data.playerShots.currDistance;
                            ResetStartPosition(data);
                            oldPos.RemovePlayer(playerId);
                            shotStartPosition.PlacePlayer(data, playerId, out offsetAngle, out offsetDistance);
                        }
                    }
            }
            else if (data.gameType == GameplayManager.GameType.MiniGame && data.miniGameType == GameplayManager.MiniGameType.BoxTakedown)
            {
                // ResetStartPosition clears the node in BoxTakedown, so each shot starts again at
                // head.
                ResetStartPosition(data);
            }
            else
            {
                    // Other modes use hitsToMoveNear and hitsToMoveMid. At Far the count again
                    // stays −1, so the distance does not advance.
                    if (currDistance == Distance.Near)
                    {
                        tmpNumberOfMovesWallMode = Soccer.hitsToMoveNear;
                    }
                    else if (currDistance == Distance.Mid)
                    {
                        tmpNumberOfMovesWallMode = Soccer.hitsToMoveMid;
                    }
                    ShootPosition oldPos = shotStartPosition;
                    shotStartPosition = moveDirection ? shotStartPosition.next : shotStartPosition.prev;
                    if (canChangeDistance)
                    {
                        if (tmpNumberOfMovesWallMode == ++movesCounter)
                        {
                            movesCounter = 0;
                            currDistance = (Distance)(((int)currDistance + 1) % (int)Distance.Count);
                            ResetStartPosition(data);
                        }
                    }
                    oldPos.RemovePlayer(playerId);
                    shotStartPosition.PlacePlayer(data, playerId, out offsetAngle, out offsetDistance);
                    // Practice shows the wall only with the barrier toggle on. Mini games with
                    // useWall always show it.
                    if (data.isPractice || (data.gameType == GameplayManager.GameType.MiniGame && data.useWall))
                    {
                        if (!data.isPractice || UIRoot.Instance.IngamePage.barrierToggle.isOn)
                        {
                            data.wallManager.ShowWall();
                        }
                    }
            }
            striker.GetComponent<LookAtShotPos>().RequestReset();   //Reset the joint tracking, so the player won't look like he's turning his head.
            UIRoot.Instance.IngamePage.OnSetupNewShot();
        }

        /// <summary>
        /// Advances the distance at once, wrapping Far back to Near, and places the player at the
        /// same index in the new group. The player leaves the old node before ResetStartPosition
        /// replaces it. Practice also shows a wall at a random one of three positions.
        /// </summary>
        public void MoveToNextDistance(GameplayManager.StateData data)
        {
            currDistance = (Distance)(((int)currDistance + 1) % (int)Distance.Count);

            shotStartPosition.RemovePlayer(playerId);
			ResetStartPosition(data);
			shotStartPosition.PlacePlayer(data, playerId, out offsetAngle, out offsetDistance);


			if(data.isPractice)
			{
				// Random.Range with int bounds excludes the upper bound, giving 0, 1 or 2.
				int randomWallPosition = UnityEngine.Random.Range(0, 3);
				data.wallManager.ShowWall(shotStartPosition.transform, (WallManager.WallPosition)randomWallPosition);
			}
        }


        public void MoveToSpecificDistance(GameplayManager.StateData data, Distance distance)
        {
            // Only changes the distance. The node and planes stay as they are until the next
            // ResetStartPosition and PrepareNewShot.
            currDistance = distance;
        }


		/// <summary>
		/// Shows the practice wall at a random one of three positions around the current node.
		/// </summary>
		public void SetNewBarrierForPractice()
		{
			int randomWallPosition = UnityEngine.Random.Range(0, 3);
			Manager<WallManager>.Get().ShowWall(shotStartPosition.transform, (WallManager.WallPosition)randomWallPosition);
			                                    
		}

        /// <summary>
        /// Fills lastShot from a received shot. If the sender's distance or node differs, it moves
        /// this player to that node, searching only groups whose game type matches exactly, and
        /// reruns PrepareNewShot so startPosition is current. ballInterpolationOffset then records
        /// how far this side's start lies from the node's base position.
        /// </summary>
        public void SetupLastShotFromNetwork(GameplayManager.StateData stateData, soccer.shot_taken shotTaken)
        {
            Distance distance = Soccer.ConvertDistance(shotTaken.distance);
            if (currDistance != distance || shotStartPosition.index != shotTaken.position_index)
            {
                shotStartPosition.RemovePlayer(playerId);
                shotStartPosition = null;

                currDistance = distance;
                GameObject[] list = GameObject.FindGameObjectsWithTag("ShotStartPositions" + currDistance);

                foreach (GameObject item in list)
                {
                    ShootPositionsGroup _positions = item.GetComponent<ShootPositionsGroup>();
                    if (_positions.gameType != stateData.gameType)
                        continue;

                    ShootPosition currentPosition = _positions.head;
                    do
                    {
                        if (currentPosition.index == shotTaken.position_index)
                        {
                            shotStartPosition = currentPosition;
                            break;
                        }
                        currentPosition = currentPosition.next;
                    } while (currentPosition != _positions.head);
                    if (shotStartPosition != null)
                        break;
                }

                shotStartPosition.PlacePlayer(stateData, playerId, out offsetAngle, out offsetDistance);

                PrepareNewShot(stateData);
            }

            Vector3 target = Soccer.ToVector3(shotTaken.target);
            Vector3 lateralForce = Soccer.ToVector3(shotTaken.lateral_force);
            float flyingTime = (float)shotTaken.flyingTime;
            Vector3 finalTarget = Soccer.ToVector3(shotTaken.final_target);

            // GetPosition with zero angle and distance offsets gives the node's base point for
            // this player. The difference from startPosition is this player's placement offset.
            Vector3 ballInterpolationOffset = startPosition - this.shotStartPosition.GetPosition(stateData.goalCenter.position, 0, playerId, 0);

            RealSpeed = shotTaken.speed;
            // The speed is copied onto the opponent's component.
            stateData.otherPlayerShots.RealSpeed = RealSpeed;

            lastShot = new ShotData
            {
                distance = currDistance,
                positionIndex = shotStartPosition.index,
                start = Soccer.ToVector3(shotTaken.start),
                target = target,
                lateralForce = lateralForce,
                flyingTime = flyingTime,
                exitAngle = (float)shotTaken.exitAngle,
                strength = (float)shotTaken.strength,
                directShot = shotTaken.directShot,
                finalTarget = finalTarget,
                ballInterpolationOffset = ballInterpolationOffset,
                speed = RealSpeed,
                willHitWall = shotTaken.compute_hit_wall,
                isSpecial = (shotTaken.animation_id > 1),
            };
        }

        /// <summary>
        /// true steps to next and false steps to prev along the ring.
        /// </summary>
        bool moveDirection;
        /// <summary>
        /// Moves made since the last distance change, compared with the per-distance count after
        /// each increment.
        /// </summary>
        int movesCounter;
        /// <summary>
        /// Clip chosen by the PrepareAnim methods and played by PlayShot and PlayShotTutorial. It
        /// keeps the previous shot's value when a new id has no table entry.
        /// </summary>
        string animName;
        [HeaderAttribute("Fakeshot")]
		public bool usefakeshot;
        public float flyingTimeF = 0.504863f;
        public float exitAngleF = 1.0f;
        public float strengthF = 0.8065857f;
        public Vector3 targetF2 = new Vector3(-3.711f, 2.1f, -20.0f);
        public Vector3 lateralForceF2 = new Vector3(-0.3f, 0.0f, 0.0f);
        public Vector3 finalTargetF2 = new Vector3(-3.0f, 2.1f, -20.0f);
        public Vector3 targetF0 = new Vector3(-3.58f, 2.1f, -20.0f);
        public Vector3 lateralForceF0 = new Vector3(-0.3f, 0.0f, 0.0f);
        public Vector3 finalTargetF0 = new Vector3(-3.0f, 2.1f, -20.0f);
        public Vector3 targetF1 = new Vector3(-3.41f, 2.1f, -20.0f);
        public Vector3 lateralForceF1 = new Vector3(-0.3f, 0.0f, 0.0f);
        public Vector3 finalTargetF1 = new Vector3(-3.0f, 2.1f, -20.0f);

        /// <summary>
        /// Moves still owed in wall mode, spent one per call in MoveToNextPosition. OnStartGame
        /// sets both to zero.
        /// </summary>
        public int NeedToMove;
        public int AINeedToMove;

        /// <summary>
        /// Found under the striker only for the opponent's component.
        /// </summary>
        ParticleSystem redBlueIndicator;

        /// <summary>
        /// Cached in Awake and driven by PlaceStriker, the PlayShot variants and GetAnimDelay.
        /// </summary>
        Animator animator;
    }
}
