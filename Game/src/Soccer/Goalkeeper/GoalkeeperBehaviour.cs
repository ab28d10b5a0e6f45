/*
 * Each shot runs through the same keeper. PrepareNewShot resets him to a home spot lineOffset in
 * front of the goal centre, OnShot predicts the crossing point and time from the shot's start,
 * final target and flying time, and one of the Plunge methods starts a dive. During a dive the
 * hands move in a straight line from a rest point 1.1 above home to the clamped target, and Update
 * drags the body beneath them. CheckPlunge is polled every step to sweep the ball against hands
 * and body and decide whether the shot was saved or the dive is over.
 */
using UnityEngine;
using Soccer.Player;
using BallPhysics = Soccer.Ball.BallPhysics;
using UseBounceForce = Soccer.Ball.UseBounceForce;

namespace Soccer.Goalkeeper
{
    // The goalkeeper on the goal line: predicts where a shot crosses his plane, dives there (as
    // the player, the AI or the opponent decides) and stops the ball that meets his hands or body.
    public class GoalkeeperBehaviour : MonoBehaviour
    {
        public Transform GKGraphics;
        public GoalkeeperAnimation[] animations = DefaultAnimations();
        // How far in front of the goal line the keeper stands.
        public float lineOffset = 0.4f;
        /// <summary>
        /// A touch counts when the ball centre comes within handReach plus the ball radius of the
        /// hands, or within bodyRadius plus the ball radius of the body's upright segment of
        /// bodyHeight.
        /// </summary>
        public float handReach = 0.3f;
        public float bodyRadius = 0.3f;
        public float bodyHeight = 1.85f;
        // Seconds a full dive takes to reach its point.
        public float diveTime = 0.45f;
        public UseBounceForce bounce = new UseBounceForce(true, true, true);

        /// <summary>
        /// Seconds from the shot until the ball reaches the keeper's plane; TimeLeft and the AI
        /// both read it.
        /// </summary>
        public float gkPlaneBallIntersectTime { get; private set; }
        public Vector3 predictedPoint { get; private set; }
        /// <summary>
        /// Set once a dive for this shot has been sent, also by sendNullPlunge, and cleared by
        /// PrepareNewShot; CheckAutoPlunge does nothing while it is set.
        /// </summary>
        public bool hasSendedPlunge;
        public bool IsDiving { get { return diving; } }
        public bool BallSaved { get; private set; }

        GameplayManager.StateData data;
        Vector3 home;
        Quaternion homeRotation;
        bool diving;
        float diveStart;
        float diveDuration;
        Vector3 diveTarget;
        BallPhysics shotBall;

        /// <summary>
        /// PickAnimation compares the position of each animation's last hitbox with where the dive
        /// must reach.
        /// </summary>
        static GoalkeeperAnimation[] DefaultAnimations()
        {
            return new[]
            {
                new GoalkeeperAnimation("GK_Center", 0.8f, GoalkeeperAnimation.MakeHitbox(12, 0f, 1.1f, 0.45f)),
                new GoalkeeperAnimation("GK_LowSide", 1.1f, GoalkeeperAnimation.MakeHitbox(20, 1.6f, 0.3f, 0.35f)),
                new GoalkeeperAnimation("GK_MidSide", 1.1f, GoalkeeperAnimation.MakeHitbox(22, 2.2f, 1.0f, 0.35f)),
                new GoalkeeperAnimation("GK_HighSide", 1.2f, GoalkeeperAnimation.MakeHitbox(24, 2.6f, 1.9f, 0.35f)),
                new GoalkeeperAnimation("GK_Jump", 1.0f, GoalkeeperAnimation.MakeHitbox(18, 0f, 2.3f, 0.4f))
            };
        }

        /// <summary>
        /// Uses this object's transform when no graphics are assigned; every move and the Animator
        /// lookup go through it.
        /// </summary>
        Transform Body { get { return GKGraphics != null ? GKGraphics : transform; } }

        Transform Goal { get { return data != null && data.goalCenter != null ? data.goalCenter : null; } }

        Vector3 GoalForward { get { return Goal != null ? Goal.forward : Vector3.forward; } }

        public void OnStartGame(GameplayManager.StateData data)
        {
            this.data = data;
            foreach (GoalkeeperAnimation anim in animations)
                anim.Initialize(Body.GetComponent<Animator>());
            ResetPosition();
        }

        public void PrepareNewShot(GameplayManager.StateData data, bool replay)
        {
            this.data = data;
            ResetPosition();
            hasSendedPlunge = false;
            BallSaved = false;
            shotBall = null;
        }

        void ResetPosition()
        {
            diving = false;
            if (Goal != null)
            {
                home = Goal.position + Goal.forward * lineOffset;
                // Home keeps the goal centre's height, so lineOffset only moves it horizontally.
                home.y = Goal.position.y;
                homeRotation = Quaternion.LookRotation(Goal.forward, Vector3.up);
            }
            else
            {
                // Without a goal, home is wherever the body stands now.
                home = Body.position;
                homeRotation = Body.rotation;
            }
            Body.position = home;
            Body.rotation = homeRotation;
        }

        // A shot was taken at this keeper's goal: works out when and where it crosses his plane.
        public void OnShot(GameplayManager.StateData data, PlayerShots.ShotData shot, BallPhysics ball, float delay)
        {
            this.data = data;
            shotBall = ball;
            Vector3 forward = GoalForward;
            Vector3 goal = Goal != null ? Goal.position : Vector3.zero;
            Vector3 end = shot.finalTarget;

            // Distances run along the goal's forward axis. E.g. start 11 out, target 0.5 behind
            // the line, lineOffset 0.4: span 11.5, fraction 10.6 / 11.5 ≈ 0.92, so a 1 s flight
            // crosses at 0.92 s.
            float startDistance = Vector3.Dot(shot.start - goal, forward);
            float endDistance = Vector3.Dot(end - goal, forward);
            float span = startDistance - endDistance;
            // A shot that does not travel toward the goal gets fraction 1, and the crossing time
            // never drops below 0.05 s.
            float fraction = span > 1e-3f ? Mathf.Clamp01((startDistance - lineOffset) / span) : 1f;
            gkPlaneBallIntersectTime = Mathf.Max(shot.flyingTime * fraction, 0.05f);

            Vector3 point = Vector3.Lerp(shot.start, end, fraction);
            point.y = Mathf.Lerp(shot.start.y, end.y, fraction);
            predictedPoint = point;
        }

        public bool CheckAutoPlunge(GameplayManager manager, GameplayManager.StateData data)
        {
            if (hasSendedPlunge || data.goalkeeperInputs == null)
                return false;
            Vector3 target;
            // Dives only when the inputs hand over a pending target; otherwise it returns false
            // and can be polled again.
            if (!data.goalkeeperInputs.TakePendingPlunge(out target))
                return false;
            StartDive(target, TimeLeft(data.otherBallPhysics));
            hasSendedPlunge = true;
            return true;
        }

        public void sendNullPlunge(GameplayManager manager, GameplayManager.StateData data)
        {
            hasSendedPlunge = true;
        }

        public void Plunge(GameplayManager.StateData data)
        {
            Vector3 target;
            // With no player target, the dive goes to the predicted crossing point.
            if (data.goalkeeperInputs == null || !data.goalkeeperInputs.TakePendingPlunge(out target))
                target = predictedPoint;
            StartDive(target, TimeLeft(data.otherBallPhysics));
            hasSendedPlunge = true;
        }

        public void PlungeAi(GameplayManager.StateData data)
        {
            GoalkeeperAI ai = data.otherGoalkeeperAI;
            Vector3 target = ai != null ? ai.DiveTarget : predictedPoint;
            // hasSendedPlunge is left as it is here.
            StartDive(target, TimeLeft(data.ballPhysics));
        }

        public void PlungeMP(GameplayManager.StateData data, int animationId, int hitboxId, Vector2 deltaMovement, float speed, bool mirrored, bool ballSaved, Vector3 target)
        {
            StartDive(target, TimeLeft(data.ballPhysics));
        }

        /// <summary>
        /// Time left for the dive is the crossing time minus the ball's shotTime, kept between 0.1
        /// s and diveTime; e.g. 0.9 and 0.6 give 0.3. A ball not under physics gets the full
        /// diveTime.
        /// </summary>
        float TimeLeft(BallPhysics ball)
        {
            if (ball == null || !ball.physicsEnabled)
                return diveTime;
            return Mathf.Clamp(gkPlaneBallIntersectTime - ball.shotTime, 0.1f, diveTime);
        }

        void StartDive(Vector3 target, float duration)
        {
            Vector3 forward = GoalForward;
            // The target is flattened onto the keeper's plane through home, then clamped to the
            // goal mouth: sideways within half the goal width, height from 0 to the goal height.
            Vector3 onPlane = target - forward * Vector3.Dot(target - home, forward);
            Vector3 side = Vector3.Cross(Vector3.up, forward);
            float lateral = Mathf.Clamp(Vector3.Dot(onPlane - home, side), -Soccer.goalWidth * 0.5f, Soccer.goalWidth * 0.5f);
            float height = Mathf.Clamp(onPlane.y - home.y, 0f, Soccer.goalHeight);
            diveTarget = home + side * lateral + Vector3.up * height;
            diveStart = TimeManager.Instance != null ? TimeManager.time : Time.time;
            // One frame is taken off the duration, so the hands arrive a frame early, with 0.05 s
            // as the floor.
            diveDuration = Mathf.Max(duration - Time.deltaTime, 0.05f);
            diving = true;

            Animator animator = Body.GetComponent<Animator>();
            GoalkeeperAnimation anim = PickAnimation(lateral, height);
            if (animator != null && anim != null)
                animator.Play(lateral < 0f ? anim.nameHashMirrored : anim.nameHash, 0, 0f);
        }

        /// <summary>
        /// Picks the animation whose last hitbox lies nearest (|lateral|, height), since mirroring
        /// covers the side. Animations without hitboxes are skipped, which leaves the first one
        /// when none has any.
        /// </summary>
        GoalkeeperAnimation PickAnimation(float lateral, float height)
        {
            if (animations == null || animations.Length == 0)
                return null;
            GoalkeeperAnimation best = animations[0];
            float bestDistance = float.MaxValue;
            foreach (GoalkeeperAnimation anim in animations)
            {
                if (anim.hitboxes == null || anim.hitboxes.Length == 0)
                    continue;
                Vector2 p = anim.hitboxes[anim.hitboxes.Length - 1].position;
                float d = (new Vector2(Mathf.Abs(lateral), height) - p).sqrMagnitude;
                if (d < bestDistance)
                {
                    bestDistance = d;
                    best = anim;
                }
            }
            return best;
        }

        // Where the keeper's hands are now.
        public Vector3 HandsPosition
        {
            get { return HandsAt(TimeManager.Instance != null ? TimeManager.time : Time.time); }
        }

        Vector3 HandsAt(float time)
        {
            // The hands rest 1.1 above home, move linearly to diveTarget and stay there once the
            // duration has passed.
            Vector3 rest = home + Vector3.up * 1.1f;
            if (!diving)
                return rest;
            float t = Mathf.Clamp01((time - diveStart) / diveDuration);
            return Vector3.Lerp(rest, diveTarget, t);
        }

        void Update()
        {
            if (!diving)
                return;
            Vector3 hands = HandsPosition;
            // The body follows the hands across the keeper's plane but always stays on the ground
            // at home's height.
            Vector3 feet = hands - Vector3.up * Mathf.Min(1.1f, hands.y - home.y);
            Body.position = new Vector3(feet.x, home.y, feet.z);
        }

        // Runs each physics step of a dive: true once the dive is over (ball stopped or past).
        public bool CheckPlunge(BallPhysics ball)
        {
            // No ball, or a ball not under physics, ends the dive at once.
            if (ball == null || !ball.physicsEnabled)
                return true;
            // A collision already flagged on the ball counts as a save.
            if (ball.gkCollided)
            {
                BallSaved = true;
                return true;
            }

            Vector3 position = ball.GetPosition();
            Vector3 forward = GoalForward;
            Vector3 goal = Goal != null ? Goal.position : Vector3.zero;
            // The ball's radius is scaled by its x scale for the contact tests.
            float radius = Soccer.ballRadius * ball.transform.localScale.x;
            Vector3 contact = Vector3.zero;
            Vector3 to = ball.GetNextPosition(Time.deltaTime);
            Vector3 at = position;
            bool touched = false;
            float now = TimeManager.Instance != null ? TimeManager.time : Time.time;

            // This runs before the ball's move of the frame: the path it is about to take is swept
            // against the hands as they will be, so a touch is taken before the goal line is judged.
            for (int i = 1; i <= SweepSteps && !touched; i++)
            {
                at = Vector3.Lerp(position, to, i / (float)SweepSteps);
                // The hands are sampled at each sub-step's own time, so a dive in progress is
                // tracked through the sweep.
                Vector3 hands = HandsAt(now + Time.deltaTime * i / SweepSteps);
                if ((at - hands).magnitude < handReach + radius)
                {
                    contact = hands;
                    touched = true;
                }
                else if (!diving)
                {
                    Vector3 closest = ClosestOnSegment(Body.position, Body.position + Vector3.up * bodyHeight, at);
                    if ((at - closest).magnitude < bodyRadius + radius)
                    {
                        contact = closest;
                        touched = true;
                    }
                }
            }

            // A touch counts as a save only while the ball is moving toward the goal, against
            // forward.
            if (touched && Vector3.Dot(ball.GetVelocity(), forward) < 0f)
            {
                // The bounce normal points from the contact to the ball with half its sideways
                // part removed; when less than 0.2 of it faces the field it is tilted toward the
                // field, so the ball goes back out.
                Vector3 normal = (at - contact);
                normal -= Vector3.Project(normal, Vector3.Cross(Vector3.up, forward)) * 0.5f;
                normal = (normal.sqrMagnitude > 1e-6f ? normal.normalized : forward);
                if (Vector3.Dot(normal, forward) < 0.2f)
                    normal = (normal + forward).normalized;
                ball.OnGKImpact(at, normal, Time.deltaTime, forward * 1.5f, bounce);
                BallSaved = true;
                return true;
            }

            // A ball centre more than a ball radius behind the goal line means the shot got past
            // him.
            if (Vector3.Dot(position - goal, forward) < -Soccer.ballRadius)
                return true;

            // Otherwise a dive ends one second after the hands have arrived.
            return diving && now - diveStart > diveDuration + 1f;
        }

        /// <summary>
        /// The number of sub-steps the frame's ball path is split into for the sweep.
        /// </summary>
        const int SweepSteps = 8;

        static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            // Clamps the projection to the segment; the Max keeps a zero-length segment from
            // dividing by zero.
            float t = Mathf.Clamp01(Vector3.Dot(p - a, ab) / Mathf.Max(ab.sqrMagnitude, 1e-6f));
            return a + ab * t;
        }

        /// <summary>
        /// While diving, diveStart moves by deltaMatchTime, so the hands' progress along the dive
        /// follows the changed match clock.
        /// </summary>
        public void OnRollback(float deltaMatchTime)
        {
            if (diving)
                diveStart -= deltaMatchTime;
        }

        /// <summary>
        /// Returns the position of the given hitbox of the given animation with both ids clamped
        /// into range, or zero when there are no animations or hitboxes.
        /// </summary>
        public Vector2 CalculateNewDisplacement(int animationId, int hitboxId)
        {
            if (animations == null || animations.Length == 0)
                return Vector2.zero;
            GoalkeeperAnimation anim = animations[Mathf.Clamp(animationId, 0, animations.Length - 1)];
            if (anim.hitboxes == null || anim.hitboxes.Length == 0)
                return Vector2.zero;
            return anim.hitboxes[Mathf.Clamp(hitboxId, 0, anim.hitboxes.Length - 1)].position;
        }
    }
}
