/*
 * Simulates a kicked ball's flight without Unity's rigidbody solver. PrepareShot and Shot derive
 * the starting velocity, spin and gravity from the shot data and fill a 64-entry ring buffer of
 * timestamped states. Each frame, Update adds scaled time to an accumulator and move spends it in
 * fixed steps: it integrates, sweeps a sphere against colliders, the goal net, the wall plane and
 * targets, resolves contacts, and pushes a new state. updateGraphics then places the rendered
 * transform by interpolating between buffered states at the current clock. Once the flight time
 * plus a mode-dependent delay has passed, Update reports the outcome and disables physics, while
 * the box-takedown methods can hand the ball to a real Rigidbody.
 */
using Soccer.Goalkeeper;
using Soccer.Player;
using Soccer.Targets;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Soccer.Ball
{
    /// <summary>
    /// Implements IBoxTakedownPlayableEntity, so the box-takedown challenge can read the ball's
    /// position and velocity and switch it to Unity physics. Otherwise the component writes its own
    /// transform every frame from the simulated states.
    /// </summary>
    [AddComponentMenu("Soccer/Ball/BallPhysics")]
    public class BallPhysics : MonoBehaviour, IBoxTakedownPlayableEntity
    {
        /// <summary>
        /// Multiplies the ball's velocity when motion is handed to the Rigidbody in OnBoxHit and
        /// SetUnityPhysics.
        /// </summary>
        [HeaderAttribute("Box Takedown Field")]
        [SerializeField]
        private float bouncinessCoeff;
        /// <summary>
        /// Layers swept by the sphere cast and overlap test in move. onHit classifies a hit
        /// collider as ground, no-feedback, wall or pole by the next four masks, tested in that
        /// order, so a layer found in several masks takes the first match.
        /// </summary>
        public LayerMask collisionsMask;
        public LayerMask groundMask;
        public LayerMask wallMask;
        public LayerMask poleMask;
        public LayerMask noFeedbackMask;
        /// <summary>
        /// Supplies the ball's own dynamic friction and bounciness, which onHit combines with the
        /// other collider's shared material according to that material's combine modes.
        /// </summary>
        public PhysicMaterial material;
        [NonSerialized]
        public GoalNetPhysics goalNet;
        [NonSerialized]
        public PlayerShots shots;
        public PlayerStats playerStats;
        /// <summary>
        /// Ring-buffer length; stateIndex and every neighbour lookup wrap modulo this value.
        /// </summary>
        private const int kStatesCount = 64;
        /// <summary>
        /// Scaled time not yet simulated. move consumes it in whole fixed steps and usually
        /// overshoots, so a small negative remainder carries over and shortens the next frame's
        /// simulation.
        /// </summary>
        private float accumulator;
        /// <summary>
        /// Counts down by each step's length from flyingTime. When it crosses zero a Fake gravity
        /// state starts easing back to normal, and while it is positive it scales the visual offset
        /// of non-player balls.
        /// </summary>
        private float goalETA;
        private TrailRenderer trail;
        /// <summary>
        /// Slot of the newest simulated state in states.
        /// </summary>
        private int stateIndex;
        /// <summary>
        /// Velocity in simulation time. Callers outside the stepper should use GetVelocity, which
        /// scales it by timeMultiplier.
        /// </summary>
        public Vector3 velocity;
        private Vector3 angularVelocity;
        /// <summary>
        /// Acceleration applied during flight. Shots may set a tuned value, and every collision
        /// resolver resets it to Physics.gravity.
        /// </summary>
        private Vector3 gravity;
        /// <summary>
        /// Extra constant acceleration: the shot's lateralForce for curved shots and zero for
        /// direct shots. Every collision clears it, so curve only acts before the first contact.
        /// </summary>
        private Vector3 constAccel;
        private float flyingTime;
        private bool canCollide = true;
        private TargetsManager targetsManager;
        /// <summary>
        /// Per-axis switches from the last goalkeeper impact. An axis marked false has its bounced
        /// velocity zeroed before the keeper's extra force is added.
        /// </summary>
        private UseBounceForce bounceFormGk;
        private GoalNetPhysics.Hit lastNetHit;
        private GameplayManager.StateData stateData;
        /// <summary>
        /// Converts simulated step length into state timestamps; set to 1/timeMult at the end of
        /// Shot.
        /// </summary>
        private float invTimeMultiplier;
        /// <summary>
        /// Set once a shot outcome has reached the server, so the end-of-flight path in Update does
        /// not send a second one.
        /// </summary>
        private bool shotOutcomeSent;
        private bool hasPassGoal;
        /// <summary>
        /// Number of coming steps in which move discards its result and restores the newest
        /// buffered state; OnGKImpact sets it to 1 only for the player's ball.
        /// </summary>
        private int justGkColided;
        private bool useGoalCheckFix;
        /// <summary>
        /// While set, collisions other than ground and wall are skipped until the keeper has been
        /// hit, and goal/out crossing tests are skipped altogether.
        /// </summary>
        public bool willBeBlocked;
        public Color trailColor;
        public Color trailColor2;
        private Material trailMaterial;
        private Color trailCurrentColor;
        /// <summary>
        /// Set in resolveCollision on a pole-layer hit whose collider lies within |x| &lt; 3.294 of
        /// the centre; otherwise pole is set. Both are reported in the achievement event.
        /// </summary>
        private bool topPost;
        private bool pole;
        /// <summary>
        /// Both canUseLerp and lerpToPos must be true for move to override the position. Shot
        /// clears both, and LerpToPosition only sets the second.
        /// </summary>
        public bool canUseLerp;
        private bool lerpToPos;
        private float lerpStartTime;
        private float lerpEndTime;
        private Vector3 startLerpPos;
        private Vector3 lerpToTarget;
        private BallBonus bonuses;
        /// <summary>
        /// Fake while the shot's own gravity applies, LerpToNormal while easing to Physics.gravity,
        /// Normal after any collision or once the easing completes.
        /// </summary>
        private GravityState gravityState;
        /// <summary>
        /// Set by a goalkeeper impact so shouldUpdateCamera stops reporting true for the rest of
        /// the shot.
        /// </summary>
        private bool disableCamera;
        public Vector3 windDir;
        public float windAcceleration;
        private float lastTimeUpdated;
        private float lastZ;
        public bool stopEffectEnable;
        /// <summary>
        /// Built in Shot from the wall transform, 0.4 units behind it along its forward axis; move
        /// treats the negative side as having passed the wall.
        /// </summary>
        public Plane wallPlane { get; set; }
        
        /// <summary>
        /// Fixed buffer for OverlapSphereNonAlloc, so at most four overlapping colliders are
        /// examined per step.
        /// </summary>
        private Collider[] nearHits = new Collider[4];

        public float timeMultiplier { get; private set; }
        public bool hasFireRing { get; private set; }
        public float lastTimeOffset { get; private set; }
        /// <summary>
        /// Both are assigned by other code. A step whose segment crosses goalPlane from the
        /// non-negative to the negative side counts as a goal when the crossing point's x and y lie
        /// inside goalArea, and as out otherwise.
        /// </summary>
        public Plane goalPlane { get; set; }
        public Rect goalArea { get; set; }
        public bool isGoal { get; private set; }
        public bool isOut { get; private set; }
        public bool hasHitTarget { get; private set; }
        public bool hasHitCrossbar { get; private set; }
        public bool gkCollided { get; private set; }
        public bool wallCollided { get; private set; }
        public bool wasWallCollided { get; private set; }
        /// <summary>
        /// Copied from the shot data. A value of 1 enables the wall-plane crossing test in move;
        /// any value other than -1 lets onHit resolve contacts with wall-layer colliders.
        /// </summary>
        public int willHitWall { get; private set; }
        public bool physicsEnabled { get; private set; }
        public bool shotByPlayer { get; private set; }
        public bool replayMode { get; private set; }
        /// <summary>
        /// True from Shot until the first step that touches the net. Targets count only while it is
        /// true, and the first net contact cuts the rebound velocity to an eighth.
        /// </summary>
        public bool firstNetHit { get; private set; }
        /// <summary>
        /// Which side of the first touched net triangle the ball came from. When it was the
        /// negative side, later steps without a net hit get their position corrected through the
        /// net.
        /// </summary>
        public bool wasFirstNetHitPosSide { get; private set; }
        public float startShotTime { get; private set; }
        public float startShotMatchTime { get; private set; }
        public float endShotTime { get; private set; }
        /// <summary>
        /// Counts down every frame in Update unless the stop effect is on. While it is positive the
        /// ball keeps simulating after physicsEnabled is cleared, and the end of a shot sets it to
        /// 2 seconds.
        /// </summary>
        public float disableTime { get; private set; }

        public float shotTime
        {
            get
            { return TimeManager.time - startShotTime; }
        }

        public float shotDuration
        {
            get
            { return endShotTime - startShotTime; }
        }

        /// <summary>
        /// Fraction of the flight elapsed, clamped below at 0 but not above. For example, start 10,
        /// end 12 and now 11.5 give 0.75, and values past 1 mean the planned flight is over.
        /// </summary>
        public float normalizedShotTime
        {
            get
            { return Mathf.Max(0, (TimeManager.time - startShotTime) / (endShotTime - startShotTime)); }
        }

        /// <summary>
        /// Same fraction as normalizedShotTime. The camera follows only between 1% and 100% of the
        /// flight and never after a keeper impact has set disableCamera.
        /// </summary>
        public bool shouldUpdateCamera
        {
            get 
            {
                float normalizedShotTime = Mathf.Max(0, (TimeManager.time - startShotTime) / (endShotTime - startShotTime));
                return (normalizedShotTime >= 0.01f && normalizedShotTime <= 1f) && !this.disableCamera;
            }
        }

        public bool isPlayerBall { get; private set; }

        /// <summary>
        /// Solves a launch whose horizontal speed covers the ground distance in timeToTarget. The
        /// vertical speed is chosen so the ball arrives with vertical speed ±h_vel, and gravity
        /// then follows from vf² = v0² + 2gh. Example: 20 units in 1 s at exitAngle 30 gives h_vel
        /// 10. A rise h of 2 gives g2 4, so V_y = min(14, −6) = −6 and gravity = (100 − 36) / 4 =
        /// +16 up. The ball reaches height 2 at t = 1, rising at 10. h and timeToTarget must be
        /// nonzero.
        /// </summary>
        Vector3 calculateBestThrowSpeed(Vector3 origin, Vector3 target, float timeToTarget, float exitAngle, out Vector3 gravity)
        {
            Vector3 dir = target - origin;
            dir.y = 0;
            dir /= timeToTarget;

            float h_vel = Mathf.Sin(exitAngle * Mathf.Deg2Rad) * dir.magnitude;
            float h = (target.y - origin.y);
            float g2 = (2 * h) / timeToTarget;
            // A positive exit angle takes the smaller root, so the arrival vertical speed is
            // +h_vel; a negative angle takes the larger root and arrives with −h_vel.
            float V_y = exitAngle >= 0 ? Mathf.Min(g2 + h_vel, g2 - h_vel) : Mathf.Max(g2 + h_vel, g2 - h_vel);

            dir.y = V_y;
            gravity = Vector3.up * ((h_vel * h_vel - V_y * V_y) / (2 * h));
            return dir;
        }

        /// <summary>
        /// Bounces the ball off a contact and returns the fraction of the step used before contact,
        /// clamped to [0, timestep]. A ball moving away from the surface, or nearly along it
        /// (normal speed above −0.01), is left untouched and the whole step is returned.
        /// </summary>
        float resolveCollision(Vector3 prevPos, Vector3 point, Vector3 normal, float friction, float restitution, float timestep, Vector3 extraForce, bool resetPos = true) {
            float relativeVelocity = Vector3.Dot(velocity, normal); 
            if (relativeVelocity >= -0.01f) { 
                return timestep; 
            }

            Vector3 velocityNormal = relativeVelocity * normal;
            Vector3 velocityTangential = velocity - velocityNormal; 

            Vector3 pos = transform.position;
            float ct = 0;
            // Moves the ball 0.126063 off the contact point along the normal, and estimates the
            // contact time as the displacement projected on the velocity divided by speed squared.
            // Without resetPos, ct stays 0.
            if (resetPos) {
                pos = point + normal * 0.126063f;
                transform.position = pos;
                ct = Vector3.Dot(pos - prevPos, velocity) / Vector3.Dot(velocity, velocity); 
            }

            // Tangential speed decays by (1 − friction) raised to the step length, and normal
            // speed is reversed and scaled by restitution. Example: velocity (3, −4, 0) on an
            // upward normal with friction 0 and restitution 0.5 becomes (3, 2, 0).
            Vector3 friction_loss = Mathf.Pow(1 - friction, timestep) * velocityTangential; 
            velocity = friction_loss - restitution * velocityNormal;

            // Only OnGKImpact passes a nonzero extra force; the keeper's per-axis mask can zero
            // bounced components before the force replaces them.
            if(extraForce != Vector3.zero) {
                if (bounceFormGk != null) {
                    velocity.x = bounceFormGk.x ? velocity.x : 0;
                    velocity.y = bounceFormGk.y ? velocity.y : 0;
                    velocity.z = bounceFormGk.z ? velocity.z : 0;
                }

                velocity += extraForce;
            }

            // Non-direct shots deflected by the keeper get their rebound steered by
            // resolveGoalkeeperBounceDirection, using the ball's new position.
            if (lastHit.colliderType == ColliderType.Goalkeeper && !lastHit.lastShotData.directShot)
                resolveGoalkeeperBounceDirection(pos, extraForce, ref velocity);

            // After a keeper touch on a direct shot, the vertical rebound is kept between 0 and 4
            // so the ball neither dives nor balloons.
            if (lastHit.lastShotData.directShot && gkCollided)
                velocity.y = Mathf.Clamp(velocity.y, 0, 4);

            if (lastHit.colliderType == ColliderType.Pole) {
                var poleMiddlePosition = lastHit.collider.transform.position;

                if (Mathf.Abs(poleMiddlePosition.x) < 3.294f) {
                    topPost = true;
                }
                else {
                    pole = true;
                }

                // Only a pole collider away from x = 0 gets the steered rebound.
                if (lastHit.collider.transform.position.x != 0)
                    resolvePoleBounceDirection(pos, ref velocity);
            }

            // Spin is derived from the remaining tangential velocity crossed with a lever along
            // −normal of length 0.126 (the sweep radius), scaled by fixed factors.
            angularVelocity = Vector3.Cross(friction_loss, -normal * 0.126f) * 0.25f * 62.988155f;

            // After any bounce the shot-specific gravity and lateral curve stop applying.
            gravity = Physics.gravity;
            gravityState = GravityState.Normal;
            constAccel = Vector3.zero;

            // Writes the post-bounce position, velocity, spin and rotation into the newest
            // buffered state, so GetPosition, Rollback and interpolation continue from the bounce.
            for (int i = 0; i < states.Length; ++i)
            {
                states[stateIndex].angularVelocity = angularVelocity;
                states[stateIndex].position = pos;
                states[stateIndex].velocity = velocity;
                states[stateIndex].rotation = transform.rotation;
            }

            return Mathf.Clamp(ct, 0, timestep); 
        }

        /// <summary>
        /// Steers a keeper rebound that heads back toward the goal (negative z). It predicts where
        /// the ball crosses the goal-line z under Physics.gravity, with scale as the time to get
        /// there. If that point falls within |x| &lt; 7.82 and y &lt; 2.94, the rebound is
        /// adjusted.
        /// </summary>
        void resolveGoalkeeperBounceDirection(Vector3 currPos, Vector3 extraForce, ref Vector3 velocity) {
            var goalLine = Manager<GameplayManager>.Get().GetStateData().goalCenter.position.z;
            if (velocity.z < 0) {
                var scale = (goalLine - currPos.z) / velocity.z;
                var goalLinePos = currPos + (velocity * scale + Physics.gravity / 2 * scale * scale);

                if (Mathf.Abs(goalLinePos.x) < 1.955f * 4 && goalLinePos.y < 0.735f * 4) {
                    // For an upward rebound pushed up and back by the keeper that would cross
                    // below 2.692, vy is solved so the ball is at exactly 2.692 when it reaches
                    // the goal line: y0 + vy·s + g·s²/2 = 2.692.
                    if (velocity.y > 0 && extraForce.y > 0 && extraForce.z < 0) {
                        if (goalLinePos.y < 2.6920002f) {
                            velocity.y = (2.6920002f - currPos.y) / scale - Physics.gravity.y / 2 * scale;
                        }
                    }
                    else if (lastHit.lastShotData.finalTarget.x > 0) {
                        var best = Vector3.Angle(Vector3.right, new Vector3(3.849f, currPos.y, goalLine + 0.18900001f) - currPos);
                        var current = Vector3.Angle(Vector3.right, velocity);
                        if (best < current) {
                            velocity = Quaternion.AngleAxis(best - current, Vector3.up) * velocity;
                        }
                    }
                    else if (lastHit.lastShotData.finalTarget.x <= 0) {
                        var best = Vector3.Angle(Vector3.right, new Vector3(-3.849f, currPos.y, goalLine + 0.18900001f) - currPos);
                        var current = Vector3.Angle(Vector3.right, velocity);
                        if (current < best) {
                            velocity = Quaternion.AngleAxis(best - current, Vector3.up) * velocity;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Steers a pole rebound that leaves within 20° of perpendicular to +z. inside covers
        /// 90–110° and outside 70–90°. The aim point is the opposite-side pole position moved ten
        /// sweep radii forward for outside or backward for inside, and the heading is rotated
        /// toward it, with the sign flipped by the ball's side of centre.
        /// </summary>
        void resolvePoleBounceDirection(Vector3 currPos, ref Vector3 velocity) {
            var goalLine = Manager<GameplayManager>.Get().GetStateData().goalCenter.position.z;
            var polePos = new Vector3(0.915f * 4 * (currPos.x > 0 ? -1 : 1), currPos.y, goalLine);

            var foward = Vector3.Angle(Vector3.forward, velocity);
            var inside = foward < 110 && foward >= 90;
            var outside = foward > 70 && foward <= 90;

            if(inside || outside) {
                var best = Vector3.Angle(Vector3.forward, polePos + Vector3.forward * 0.126f * (outside ? 10 : -10) - currPos);

                if (best > foward && inside || foward > best && outside) {
                    velocity = Quaternion.AngleAxis((best - foward) * (currPos.x > 0 ? -1 : 1), Vector3.up) * velocity;
                }
            }
        }

        /// <summary>
        /// Same bounce model as resolveCollision, with a 0.126 offset. It never touches the
        /// buffered states, and it then forces motion away from the goal and halves the speed.
        /// </summary>
        float resolveCollisionWithWall(Vector3 prevPos, Vector3 point, Vector3 normal, float friction, float restitution, float timestep) {
            float relativeVelocity = Vector3.Dot(velocity, normal);
            if (relativeVelocity >= -0.01f) {
                return timestep;
            }

            Vector3 velocityNormal = relativeVelocity * normal;
            Vector3 velocityTangential = velocity - velocityNormal;

            var pos = point + normal * 0.126f;
            transform.position = pos;
            var ct = Vector3.Dot(pos - prevPos, velocity) / Vector3.Dot(velocity, velocity);

            var friction_loss = Mathf.Pow(1 - friction, timestep) * velocityTangential;
            velocity = friction_loss - restitution * velocityNormal;

            angularVelocity = Vector3.Cross(friction_loss, -normal * 0.126f) * 0.25f * 62.988155f;

            // A wall rebound heading toward negative z is mirrored to positive z unless the keeper
            // was hit earlier in the shot.
            if (velocity.z < 0 && !gkCollided) {
                velocity = new Vector3(velocity.x, velocity.y, -velocity.z);
            }

            velocity = velocity * 0.5f;
            gravity = Physics.gravity;
            gravityState = GravityState.Normal;
            constAccel = Vector3.zero;

            return Mathf.Clamp(ct, 0, timestep);
        }

        /// <summary>
        /// Resolves a goal-net contact found by goalNet.SphereCast. It returns the contact time
        /// within the step, which then becomes move's step length.
        /// </summary>
        float resolveNetCollision(Vector3 prevPos, Vector3 prevVel, GoalNetPhysics.Hit netHit, float timestep)
        {
            // Places the ball 0.166 off the net (the net sweep radius). If that leaves it lower
            // than 0.126, it pulls back horizontally against the normal by up to 0.1008.
            Vector3 point = netHit.point + netHit.normal * 0.16600001f;

            if (point.y - 0.126f < 0)
            {
                point -= new Vector3(netHit.normal.x, 0, netHit.normal.z) * Mathf.Min(Mathf.Abs(point.y - 0.126f), 0.1008f);
            }

            // Shifts prevPos by the gap between the buffered position and the contact point, so
            // the contact-time estimate is measured from the adjusted start.
            prevPos += states[stateIndex].position - point;
            transform.position = point;
            point.y = Mathf.Max(point.y, 0.126f);

            float ct = Vector3.Dot(point - prevPos, prevVel) / Vector3.Dot(prevVel, prevVel);

            // The net's impulse j, scaled by 2.2222223, is subtracted. The part along the net
            // plane is then damped by 0.5 raised to the step length, about 0.989 for a 1/60 s
            // step.
            velocity = prevVel - netHit.j * 2.2222223f;
            Vector3 VT = velocity - netHit.normal * Vector3.Dot(velocity, netHit.normal);
            velocity -= VT;

            VT *= Mathf.Pow(0.5f, timestep);
            velocity += VT;

            ct = Mathf.Clamp(ct, 0, timestep);

            // The first net contact of a shot keeps only an eighth of the speed, which stops the
            // ball dead in the net.
            if (firstNetHit)
            {
                velocity *= 0.125f;
            }

            // Further damping by 0.08 raised to the contact time, then gravity for that time. For
            // ct = 1/60 the factor is about 0.96.
            velocity *= Mathf.Pow(0.07999998f, ct);
            velocity += gravity * ct;

            angularVelocity = Vector3.Cross(VT, -netHit.normal * 0.126f) * 0.25f * 62.988155f;

            gravity = Physics.gravity;
            gravityState = GravityState.Normal;
            constAccel = Vector3.zero;

            return ct;
        }

        /// <summary>
        /// Handles trigger colliders. A FireRing parent grants the thunder bonus and plays its
        /// particles. A target trigger scores only while the ball is not out, has not touched the
        /// net and has not already hit a target. The three tag tests short-circuit, so the first
        /// matching kind wins. The step length is always returned unchanged.
        /// </summary>
        private float onTrigger(Vector3 prevPos, Collider other, Vector3 point, Vector3 normal, float timestep, float time, out bool hit) {
            hit = false;
            if (other.transform.parent != null && other.transform.parent.tag == "FireRing") {
                stateData.ballBonus.SetThunderBonus(true, true);
                hasFireRing = true;
                GetComponent<BallSounds>().PlayFireRing();
                foreach (ParticleSystem ps in other.transform.parent.GetComponentsInChildren<ParticleSystem>()) {
                    ps.Play();
                }
            }

            if (!isOut && firstNetHit && !hasHitTarget) {
                if ((other.CompareTag("Target") && targetsManager.OnTargetTrigger(shots.playerId, other, point, velocity, ref lastTargetHitData, typeof(Bullseye))) ||
                    (other.CompareTag("AnimatedTarget") && targetsManager.OnTargetTrigger(shots.playerId, other, point, velocity, ref lastTargetHitData, typeof(AnimatedBullseye))) ||
                    (other.CompareTag("AngleTarget") && targetsManager.OnAngleTargetTrigger(shots.playerId, other, point, velocity, ref lastTargetHitData))) {
                    hit = true;
                    lastHit.colliderType = ColliderType.Target;
                    lastHit.targetPart = lastTargetHitData.part;
                    lastHit.targetType = lastTargetHitData.target.targetType;
                    lastHit.collider = other; 
                    lastHit.point = point;
                    lastHit.normal = normal;
                    lastHit.relativeVelocity = velocity;
                    lastHit.thunderBonus = bonuses.thunderBonus;
                    lastHit.goldBonus = bonuses.goldBonus;

                    // A hit target absorbs most of the motion, keeping 38% of velocity and spin;
                    // the move path applies the same factor.
                    velocity *= 0.38f; 
                    angularVelocity *= 0.38f;
                    hasHitTarget = true;

                    gameObject.SendMessage("OnHit", lastHit, SendMessageOptions.DontRequireReceiver);

                    if(isPlayerBall) { 
                        Manager<CrowdManager>.Get().OnPlayerHitTarget(lastHit.targetPart == TargetPart.Inner);
                    } else { 
                        Manager<CrowdManager>.Get().OnOpponentHitTarget(lastHit.targetPart == TargetPart.Inner);
                    }

                    // Score and score-change events only for the player's ball or in AI games;
                    // opponent balls in online games are scored elsewhere.
                    if (isPlayerBall || stateData.aiEnabled) {
                        playerStats.AddScore(lastTargetHitData.target.targetType, lastTargetHitData.part);

                        if (UIRoot.Instance != null) {
                            if(isPlayerBall) {
                                UIRoot.Instance.SendPlayerScoreChangedEvent(lastTargetHitData);
                            } else {
                                UIRoot.Instance.SendOpponentScoreChangedEvent(lastTargetHitData.target, lastTargetHitData.part);
                            }
                        }
                    }
                    
                    SoccerAnalyticsEvents.Instance.OnMatchTargetHit(isPlayerBall);
                    playerStats.AddTargetHit();

                    // The outcome is sent to the server except in practice and mini-games, and
                    // shotOutcomeSent stops the end-of-flight path from sending a miss later.
                    if (ServerConnection.Instance != null && !stateData.isPractice && stateData.gameType != GameplayManager.GameType.MiniGame) {
                        ServerConnection.Instance.SendShotOutcome(true, false, false, false, lastTargetHitData, !isPlayerBall);
                        shotOutcomeSent = true;
                    }

                    // For an online opponent's ball, the hit is stored on TargetsManager so the
                    // local result can be compared with the received one.
                    if (!isPlayerBall && !stateData.aiEnabled && !stateData.isPractice) {
                        Manager<TargetsManager>.Get().lastTargetHit = lastTargetHitData.id;
                        Manager<TargetsManager>.Get().lastTargetHitData = lastTargetHitData;
                    }
                }
            }
            return timestep;
        }

        /// <summary>
        /// Classifies a swept contact, records it in lastHit, resolves the bounce and notifies
        /// listeners. It returns the possibly shortened step length. Triggers go to onTrigger
        /// first; only an AnimatedTarget trigger that scored falls through and also bounces like a
        /// solid collider.
        /// </summary>
        float onHit(Vector3 prevPos, Collider other, Vector3 point, Vector3 normal, float timestep, float time)
        {
            if (other != null && other.isTrigger)
            {
                bool hit = false;
                float result = onTrigger(prevPos, other, point, normal, timestep, time, out hit);
                if (!other.CompareTag("AnimatedTarget") || !hit) return result;
            }

            ColliderType r = ColliderType.Other;
            if (other != null)
            {
                // Tests the collider's layer bit against each mask; a null collider stays Other.
                int l = 1 << other.gameObject.layer;
                if (l == (groundMask.value & l)) r = ColliderType.Ground;
                else if (l == (noFeedbackMask.value & l)) r = ColliderType.NoFeedback;
                else if (l == (wallMask.value & l)) r = ColliderType.Wall;
                else if (l == (poleMask.value & l)) r = ColliderType.Pole;
            }

            // Reports ground, wall and pole contacts to an ongoing lucky-shot challenge; a wall
            // contact ends its scripted flight.
            if (Manager<LuckyShotManager>.Get().ChallengeOnGoing) {
                if (r == ColliderType.Ground) {
                    Manager<LuckyShotManager>.Get().HitGround = true;
                }
                else if (r == ColliderType.Wall) {
                    Manager<LuckyShotManager>.Get().ShotOnGoing = false;
                }
                else if (r == ColliderType.Pole) {
                    Manager<LuckyShotManager>.Get().HitPole = true;
                }
            }

            lastHit.colliderType = r;
            lastHit.collider = other;
            lastHit.point = point;
            lastHit.normal = normal;
            lastHit.relativeVelocity = velocity;
            lastHit.thunderBonus = bonuses.thunderBonus;
            lastHit.goldBonus = bonuses.goldBonus;

            // Each combine mode of the other material is applied; an unlisted mode leaves the
            // ball's own value.
            float f = material.dynamicFriction;
            float e = material.bounciness;
            if (other != null) {
                PhysicMaterial oMaterial = other.sharedMaterial;
                if (oMaterial != null) {
                    switch (oMaterial.bounceCombine) {
                        case PhysicMaterialCombine.Average: e = (e + oMaterial.bounciness) / 2; break;
                        case PhysicMaterialCombine.Maximum: e = Mathf.Max(e, oMaterial.bounciness); break;
                        case PhysicMaterialCombine.Minimum: e = Mathf.Min(e, oMaterial.bounciness); break;
                        case PhysicMaterialCombine.Multiply: e *= oMaterial.bounciness; break;
                    }

                    switch (oMaterial.frictionCombine) {
                        case PhysicMaterialCombine.Average: f = (f + oMaterial.dynamicFriction) / 2; break;
                        case PhysicMaterialCombine.Maximum: f = Mathf.Max(f, oMaterial.dynamicFriction); break;
                        case PhysicMaterialCombine.Minimum: f = Mathf.Min(f, oMaterial.dynamicFriction); break;
                        case PhysicMaterialCombine.Multiply: f *= oMaterial.dynamicFriction; break;
                    }
                }

                // Ground contacts during the planned flight are frictionless so a skimming shot
                // keeps its speed; time is the timestamp of the step's start state.
                if (r == ColliderType.Ground && time <= endShotTime) {
                    f = 0;
                }
            }

            // A wall-layer contact bounces only when the shot was planned to reach the wall, the
            // keeper has already touched it, or the flight time is over. Otherwise the ball passes
            // through, though OnHit is still sent.
            if (r == ColliderType.Wall) {
                if (willHitWall != -1 || gkCollided || normalizedShotTime > 1) {
                    wallCollided = true;
                    timestep = resolveCollisionWithWall(prevPos, point, normal, .2f, .4f, timestep);
                    SoccerAnalyticsEvents.Instance.OnMatchWallHit(isPlayerBall);
                    if (other != null) other.gameObject.SendMessage("OnBallHit", this, SendMessageOptions.DontRequireReceiver);
                }
            }
            else if(!willBeBlocked || gkCollided || r == ColliderType.Ground) {
                timestep = resolveCollision(prevPos, point, normal, Mathf.Clamp01(f), Mathf.Clamp01(e), timestep, Vector3.zero);
            }

            // After 105% of the flight, slow contacts (speed 1.25 or less) no longer send OnHit,
            // which keeps a settling ball from repeating hit feedback.
            if (normalizedShotTime < 1.05 || (normalizedShotTime >= 1.05 && GetVelocity().magnitude > 1.25f)) { 
                gameObject.SendMessage("OnHit", lastHit, SendMessageOptions.DontRequireReceiver);
            }
            // Accumulates with |= so one crossbar hit stays recorded for the whole shot.
            hasHitCrossbar |= Manager<CrossbarChallengeManager>.Get().EvaluateHit(transform.position, point, normal, velocity, other);
            return timestep;
        }

        /// <summary>
        /// First-order quaternion integration, q += ½·ω⊗q·dt, then normalisation. If the result is
        /// degenerate the rotation is left unchanged.
        /// </summary>
        void integrateAngularVelocity(float timestep)
        {
            Quaternion rotation = transform.rotation;
            Vector3 halfW = angularVelocity * 0.5F;
            Vector4 wq = new Vector4(halfW.x * rotation.w + halfW.y * rotation.z - halfW.z * rotation.y,
                                     -halfW.x * rotation.z + halfW.y * rotation.w + halfW.z * rotation.x,
                                     halfW.x * rotation.y - halfW.y * rotation.x + halfW.z * rotation.w,
                                     -halfW.x * rotation.x - halfW.y * rotation.y - halfW.z * rotation.z);

            Vector4 deltaRot = new Vector4(rotation.x, rotation.y, rotation.z, rotation.w);
            deltaRot.x += wq.x * timestep;
            deltaRot.y += wq.y * timestep;
            deltaRot.z += wq.z * timestep;
            deltaRot.w += wq.w * timestep;
            float sqrMagnitude = Vector4.Dot(deltaRot, deltaRot);
            if (sqrMagnitude > Mathf.Epsilon)
            {
                deltaRot *= 1.0F / Mathf.Sqrt(sqrMagnitude);
                transform.rotation = new Quaternion(deltaRot.x, deltaRot.y, deltaRot.z, deltaRot.w);
            }
        }

        /// <summary>
        /// Walks backward from the newest state to find two consecutive states whose timestamps
        /// bracket time, then lerps position and rotation between them. If none bracket it, the
        /// newest state is shown.
        /// </summary>
        void updateGraphics(float time)
        {
            for (int i = 1; i < kStatesCount; ++i)
            {
                int previousState = (stateIndex + kStatesCount - i) % kStatesCount;
                int nextState = (previousState + 1) % kStatesCount;

                float t2 = states[nextState].time;
                float t1 = states[previousState].time;
                if (t2 > time && time >= t1)
                {
                    float factor = (time - t1) / (t2 - t1);

                    if (isPlayerBall)
                    {
                        transform.position = Vector3.Lerp(states[previousState].position, states[nextState].position, factor);
                        transform.rotation = Quaternion.Lerp(states[previousState].rotation, states[nextState].rotation, factor);
                    }
                    else
                    {
                        // Non-player balls add a visual offset that fades as progress =
                        // (flyingTime − goalETA) / (flyingTime/2) goes from 0 to 1. For example,
                        // flyingTime 2 and goalETA 1.5 leave half the offset, and it is gone by
                        // mid-flight. Once goalETA is zero or less no offset is added.
                        var currInterOffset = Vector3.zero;

                        if (goalETA > 0f)
                        {
                            var progress = (flyingTime - goalETA) / (flyingTime * 0.5f);
                            currInterOffset = Vector3.Lerp(ballInterpolationOffset, Vector3.zero, progress);
                        }

                        var currInterPos = Vector3.Lerp(states[previousState].position, states[nextState].position, factor);
                        transform.position = currInterPos + currInterOffset;
                        transform.rotation = Quaternion.Lerp(states[previousState].rotation, states[nextState].rotation, factor);
                        return;
                    }

                    return;
                }
            }

            if (isPlayerBall)
            {
                transform.position = states[stateIndex].position;
                transform.rotation = states[stateIndex].rotation;
            }
            else
            {
                var currInterOffset = Vector3.zero;
                if (goalETA > 0f)
                {
                    var progress = (flyingTime - goalETA) / (flyingTime * 0.5f);
                    currInterOffset = Vector3.Lerp(ballInterpolationOffset, Vector3.zero, progress);
                }

                var currInterPos = states[stateIndex].position;
                transform.position = currInterPos + currInterOffset;
            }
         }

        /// <summary>
        /// Detects the step crossing goalPlane from the non-negative to the negative side. The
        /// crossing point is at fraction d0 / (d0 − d1) along the segment; for example, distances
        /// 0.3 and −0.1 put it 75% of the way.
        /// </summary>
        void goalCheck(Vector3 prevPos, Vector3 currPos)
        {
            var distanceToCurrentFrame = goalPlane.GetDistanceToPoint(prevPos);
            var distanceToNextFrame = goalPlane.GetDistanceToPoint(currPos);

            if (distanceToCurrentFrame >= 0 && distanceToNextFrame < 0)
            { 
                // proper intersection
                var direction = currPos - prevPos;
                var intersection = prevPos + direction * (-distanceToCurrentFrame / Vector3.Dot(goalPlane.normal, direction));
               
                if (goalArea.Contains(intersection))
                {
                    isGoal = true;
                    playerStats.AddGoal();
                }
            }
        }

        /// <summary>
        /// Same crossing test as goalCheck, but marks out when the crossing point lies outside
        /// goalArea.
        /// </summary>
        void OutCheck(Vector3 prevPos, Vector3 currPos)
        {
            var distanceToCurrentFrame = goalPlane.GetDistanceToPoint(prevPos);
            var distanceToNextFrame = goalPlane.GetDistanceToPoint(currPos);

            if (distanceToCurrentFrame >= 0 && distanceToNextFrame < 0)
            {
                // proper intersection
                var direction = currPos - prevPos;
                var intersection = prevPos + direction * (-distanceToCurrentFrame / Vector3.Dot(goalPlane.normal, direction));

                if (!goalArea.Contains(intersection))
                { 
                    isOut = true;
                }
            }
        }
                 
        /// <summary>
        /// Advances the simulation in fixed steps until dt is used up, pushing one buffered state
        /// per step. dt is taken by reference so the overshoot carries into the caller's
        /// accumulator.
        /// </summary>
        void move(ref float dt)
        {
            if (dt <= 0)
                return;
         
            // Simulation always restarts from the newest buffered state, never from the
            // interpolated transform that updateGraphics left.
            transform.position = states[stateIndex].position;
            transform.rotation = states[stateIndex].rotation;
            
            // Timestamp of the newest state. It advances by step × invTimeMultiplier, so
            // timestamps follow the unscaled clock. At timeMultiplier 0.5 a 1/60 s step is stamped
            // 1/30 s, about the two frames it took to accumulate.
            float offset = states[stateIndex].time;
            
            var currPos = transform.position;
            // The sweep radius grows 1.4× when replaying and the shot before this one hit the
            // wall.
            var currRadius = 0.126f * (replayMode && wasWallCollided ? 1.4f : 1f);

            while (dt > 0)
            {
                // Each step is 1/60 s scaled by Time.timeScale, independent of the frame's dt.
                var ts = 0.0166666f * Time.timeScale;

                var curPos = transform.position;
                var curVel = velocity;
                var collided = false;

                // During a lucky-shot challenge the manager can supply the position directly until
                // the ball hits ground or pole; the normal integration is used otherwise.
                if (Manager<LuckyShotManager>.Get().ChallengeOnGoing) {
                    Vector3? potentialBallPosition = null;

                    if(!(Manager<LuckyShotManager>.Get().HitGround || Manager<LuckyShotManager>.Get().HitPole)) {
                        potentialBallPosition = Manager<LuckyShotManager>.Get().GetNewPosition(stopEffectEnable, gravity, ts, ref constAccel, ref velocity, flyingTime, shotTime, shotDuration, lastHit);
                    }

                    if (potentialBallPosition != null && Manager<LuckyShotManager>.Get().ShotOnGoing) {
                        transform.position = potentialBallPosition.Value;
                    }
                    else {
                        transform.position += velocity * ts;
                        velocity += (gravity + constAccel) * ts;   
                    }
                }
                else {
                    // Explicit Euler: position advances with the old velocity, then velocity takes
                    // gravity and the lateral curve.
                    transform.position += velocity * ts;
                    velocity += (gravity + constAccel) * ts;
                }

                if (Manager<LuckyShotManager>.Get().ChallengeOnGoing) {
                    Manager<LuckyShotManager>.Get().OnBallMoved(this);
                }

                var nextPos = transform.position;

                // move collision
                var moveDirection = (nextPos - curPos);
                var magnitude = moveDirection.magnitude;

                if (magnitude > Mathf.Epsilon) {
                    moveDirection *= 1f / magnitude;

                    // Sweeps the whole step, triggers included; move and sweep run only when the
                    // ball actually moved.
                    var hits = Physics.SphereCastAll(curPos, currRadius, moveDirection, magnitude, collisionsMask, QueryTriggerInteraction.Collide);

                    // A sweep hit counts only with a nonzero point within the step. Colliders
                    // already overlapping at the sweep start are reported with a zero point, so
                    // they are not accepted as real hits.
                    bool castSphereHitTheTrueBall = false;
                    if (hits != null && hits.Length > 0) {
                        for (int i = 0; i < hits.Length; ++i) {
                            var hit = hits[i];
                            if (hit.point != Vector3.zero && hit.distance <= magnitude) {
                                castSphereHitTheTrueBall = true;
                            }
                        }
                    }

                    // Fallback when the sweep found nothing real: it checks solid colliders
                    // overlapping the end position. For each, it raycasts from just behind its
                    // closest bounds point along the motion, and accepts the first surface facing
                    // against the velocity as the only hit.
                    if (!castSphereHitTheTrueBall) {
                        hits = new RaycastHit[0];
                        int cnt = Physics.OverlapSphereNonAlloc(nextPos, currRadius, nearHits, collisionsMask, QueryTriggerInteraction.Collide);
                        if (cnt > 0) {
                            RaycastHit hit;
                            Ray ray = new Ray(nextPos, moveDirection);
                            for (int i = 0; i < cnt; ++i) {
                                if (nearHits[i].isTrigger) {
                                    continue;
                                }

                                ray.origin = nearHits[i].ClosestPointOnBounds(nextPos) - moveDirection * 0.01f;
                                if (nearHits[i].Raycast(ray, out hit, currRadius)) {
                                    if (Vector3.Dot(hit.normal, velocity) <= 0.0f && !castSphereHitTheTrueBall) {
                                        castSphereHitTheTrueBall = true;
                                        int s = hits != null ? hits.Length + 1 : 1;
                                        Array.Resize(ref hits, s);
                                        hits[s - 1] = hit;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    GoalNetPhysics.Hit netHit = new GoalNetPhysics.Hit();
                    // Sweeps the net with radius 0.166 over the step from the pre-step position
                    // and velocity, so the net test ignores any contact resolved later in the
                    // step.
                    var netHitted = canCollide && goalNet.SphereCast(curPos, 0.16600001f, curVel, ts, out netHit);
                    if (netHitted) {
                        lastNetHit = netHit;
                        if (firstNetHit)
                        {
                            wasFirstNetHitPosSide = goalNet.IsOnPositiveSide(netHit.triangleIndex, curPos);
                        }
                        lastHit.colliderType = ColliderType.Net;
                        lastHit.collider = null;
                        lastHit.point = netHit.point;
                        lastHit.normal = netHit.normal;
                        lastHit.relativeVelocity = netHit.relativeVelocity;
                        lastHit.thunderBonus = bonuses.thunderBonus;
                        lastHit.goldBonus = bonuses.goldBonus;

                        ts = resolveNetCollision(curPos, curVel, netHit, ts);

                        gameObject.SendMessage("OnHit", lastHit, SendMessageOptions.DontRequireReceiver);
                        collided = true;

                        if (Manager<LuckyShotManager>.Get().ChallengeOnGoing) {
                            Manager<LuckyShotManager>.Get().ShotOnGoing = false;
                        }
                    }
                    else if (!firstNetHit && !wasFirstNetHitPosSide)
                    {
                        Vector3 newVelocity = goalNet.FixPenetrationError(lastNetHit.triangleIndex, transform.position, wasFirstNetHitPosSide);
                        newVelocity.y = Mathf.Max(newVelocity.y, 0.126f);
                        transform.position = newVelocity;
                    }

                    // Every trigger hit within the step is processed, but only the nearest solid
                    // hit, measured from the post-step position, is resolved, so one step bounces
                    // at most once off a collider.
                    if (canCollide) {
                        var hitIndex = -1;
                        
                        float lowestDistance = 0;
                        for (int i = 0; i < hits.Length; ++i) {
                            if (hits[i].distance <= magnitude) {
                                if (hits[i].collider.isTrigger) {
                                    ts = onHit(curPos, hits[i].collider, hits[i].point, hits[i].normal, ts, offset);
                                }
                                else {
                                    var distance = Vector3.Distance(transform.position, hits[i].point);
                                    if (hitIndex == -1 || distance < lowestDistance) {
                                        lowestDistance = distance;
                                        hitIndex = i; // non-trigger
                                    }
                                }
                            }
                        }

                        if (hitIndex != -1) {
                            ts = onHit(curPos, hits[hitIndex].collider, hits[hitIndex].point, hits[hitIndex].normal, ts, offset);
                            // When the configuration flag read in OnStartGame is on, the goal and
                            // out tests use the position after the bounce rather than the
                            // unobstructed one.
                            if (useGoalCheckFix) {
                                nextPos = transform.position;
                            }
                        }
                    }

                    // firstNetHit is cleared only after the whole step, so targets in the same
                    // step as the first net contact still count.
                    if (collided)
                    {
                        firstNetHit = false;
                    }
                }

                // For shots planned to hit a visible wall, passing to the plane's negative side
                // counts as the wall hit. The nearest wall point is notified and the velocity
                // bounces off the plane normal.
                if (willHitWall == 1 && !wallCollided && stateData.wallManager.showWall) {
                    if (!wallPlane.GetSide(GetPosition())) {
                        wallCollided = true;

                        if (Manager<LuckyShotManager>.Get().ChallengeOnGoing) {
                            Manager<LuckyShotManager>.Get().ShotOnGoing = false;
                        }

                        Transform closest = null;
                        float closestSqrDistance = float.MaxValue;
                        foreach (Transform wallPoints in stateData.wallManager.wallTransform) {
                            float d = (transform.position - wallPoints.position).sqrMagnitude;
                            if (closest == null || closestSqrDistance > d) {
                                closest = wallPoints;
                                closestSqrDistance = d;
                            }
                        }

                        closest.SendMessage("OnBallHit", this);
                        resolveCollisionWithWall(transform.position, GetPrevPosition(), wallPlane.normal, .2f, .4f, ts);
                    }
                }

                integrateAngularVelocity(ts);

                // No further goal or out tests after a goal or for a blocked shot; the goal event
                // fires on the step that first sets isGoal.
                if (!(isGoal || willBeBlocked)) {
                    goalCheck(curPos, nextPos);
                    OutCheck(curPos, nextPos);

                    if (isGoal && UIRoot.Instance != null) {
                        UIRoot.Instance.SendGoalsChangedEvent(isPlayerBall);
                    }
                }

                // Second target test, sweeping between the step's endpoints through
                // TargetsManager; it uses the same gate and damping as the trigger path.
                if (!hasHitTarget && firstNetHit && targetsManager.SphereCast(shots.playerId, curPos, nextPos, velocity, ref lastTargetHitData)) { 
                    velocity *= 0.38f;
                    angularVelocity *= 0.38f;
                    hasHitTarget = true;

                    if(isPlayerBall || stateData.aiEnabled) {
                        playerStats.AddScore(lastTargetHitData.target.targetType, lastTargetHitData.part);

                        if (UIRoot.Instance != null) {
                            if (isPlayerBall) {
                                UIRoot.Instance.SendPlayerScoreChangedEvent(lastTargetHitData);
                            } else {
                                UIRoot.Instance.SendOpponentScoreChangedEvent(lastTargetHitData.target, lastTargetHitData.part);
                            }
                        }
                    }

                    playerStats.AddTargetHit();
                    
                    lastHit.colliderType = ColliderType.Target;
                    lastHit.targetPart = lastTargetHitData.part;
                    lastHit.targetType = lastTargetHitData.target.targetType;
                    lastHit.collider = null;
                    lastHit.point = curPos;
                    lastHit.normal = goalPlane.normal;
                    lastHit.relativeVelocity = velocity;
                    lastHit.thunderBonus = bonuses.thunderBonus;
                    lastHit.goldBonus = bonuses.goldBonus;

                    gameObject.SendMessage("OnHit", lastHit, SendMessageOptions.DontRequireReceiver);

                    if (ServerConnection.Instance != null && !stateData.isPractice) {
                        ServerConnection.Instance.SendShotOutcome(true, false, false, false, lastTargetHitData, !isPlayerBall);
                        shotOutcomeSent = true;
                    }
                }

                // For an online opponent's ball that reaches its planned arrival time without
                // hitting a target, a miss (id −1) is stored once on TargetsManager.
                if (!(hasHitTarget || hasPassGoal || goalETA >= 0 || isPlayerBall || stateData.aiEnabled || stateData.isPractice)) {
                    hasPassGoal = true;
                    Manager<TargetsManager>.Get().lastTargetHitData = lastTargetHitData;
                    Manager<TargetsManager>.Get().lastTargetHit = -1;
                }

                dt -= ts;
                offset += ts * invTimeMultiplier;
                
                // In penalty kicks the opponent's ball shrinks from 1.2× at kickoff to 1.1× at
                // arrival.
                if (stateData.gameType == GameplayManager.GameType.PenaltyKicks && !isPlayerBall && normalizedShotTime < 1)
                {
                    transform.localScale = Vector3.one * (1.1f + 0.1f * (1 - normalizedShotTime));
                }

                var lastGoalETA = goalETA; 
                goalETA -= ts;

                // Fake gravity lasts until goalETA crosses zero. It then eases toward
                // Physics.gravity by 24 × step per step (0.4 at 1/60 s) and snaps once within
                // 0.01.
                switch (gravityState)
                {
                    case GravityState.Normal: break;
                    case GravityState.LerpToNormal: 
                        gravity = Vector3.Lerp(gravity, Physics.gravity, 24 * ts); 
                        if (Vector3.Distance(gravity, Physics.gravity) < 0.01f) {
                            gravity = Physics.gravity;
                            gravityState = GravityState.Normal;
                        }
                    break;
                    case GravityState.Fake: 
                        if (lastGoalETA >= 0 && goalETA < 0) {
                            gravityState = GravityState.LerpToNormal;
                        }
                        break;
                }
                
                // Overrides the position while the step timestamp is inside the lerp window. The
                // start point is captured at the first step inside, with the zero vector meaning
                // not yet captured.
                if (canUseLerp && lerpToPos && lerpStartTime < offset && lerpEndTime >= offset) {
                    if (startLerpPos == Vector3.zero) {
                        startLerpPos = transform.position;
                    }

                    transform.position = Vector3.Lerp(startLerpPos, lerpToTarget, Mathf.InverseLerp(lerpStartTime, lerpEndTime, offset));
                }

                // Keeps the ball above the ground: anything below 0.1134 is lifted to 0.126.
                if (transform.position.y < 0.1134f) {
                    transform.position = new Vector3(transform.position.x, 0.126f, transform.position.z);
                }

                // Right after a keeper impact on the player's ball, the step's result is thrown
                // away and the bounce state written by resolveCollision is kept.
                if (justGkColided > 0) {
                    justGkColided--;
                    transform.position = states[stateIndex].position;
                    transform.rotation = states[stateIndex].rotation;
                    angularVelocity = states[stateIndex].angularVelocity;
                    velocity = states[stateIndex].velocity;
                }

                // Pushes the step result into the next ring slot, overwriting the oldest state.
                stateIndex = (stateIndex + 1) % kStatesCount;
                states[stateIndex].position = transform.position;
                states[stateIndex].velocity = velocity;
                states[stateIndex].rotation = transform.rotation;
                states[stateIndex].angularVelocity = angularVelocity;
                states[stateIndex].time = offset;
            }

            // Returns the transform to where this call started; updateGraphics sets the visible
            // position afterward.
            transform.position = currPos;
        }

        GameObject debudSphere;
        /// <summary>
        /// Creates a small sphere primitive that survives scene loads; moveDebugSphere only
        /// repositions it, so this must run first.
        /// </summary>
        void createDebugSphere()
        {
            debudSphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            debudSphere.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
            DontDestroyOnLoad(debudSphere);
            debudSphere.transform.position = Vector3.zero;
        }

        public void moveDebugSphere(Vector3 pos)
        {
            debudSphere.transform.position = pos;
        }
        
        /// <summary>
        /// While false, move skips the net and collider responses but still integrates, tests goal
        /// and targets, and buffers states.
        /// </summary>
        public void ToggleCollision(bool value)
        {
            canCollide = value;
        }

        /// <summary>
        /// Newest simulated position, not the interpolated transform position.
        /// </summary>
        public Vector3 GetPosition()
        {
            return states[stateIndex].position;
        }

        /// <summary>
        /// Position from the ring slot before the newest, which is the start position right after
        /// Shot fills every slot.
        /// </summary>
        public Vector3 GetPrevPosition()
        {
            int stateIndex = (this.stateIndex - 1 + kStatesCount) % kStatesCount;
            if (states.Length == 0) {
                return GetPosition();
            }

            stateIndex = Mathf.Clamp(stateIndex, 0, states.Length - 1);
            return states[stateIndex].position;
        }

        /// <summary>
        /// Extrapolates backward from the newest state by one smoothed frame time, using scaled
        /// velocity and acceleration.
        /// </summary>
        public Vector3 GetPrevPositionTime()
        {
            var deltaTime = Time.smoothDeltaTime; 
            return states[stateIndex].position - GetVelocity() * deltaTime + 0.5f * (gravity + GetConstantAcceleration()) * (deltaTime * deltaTime);
        }

        /// <summary>
        /// Extrapolates forward by t, defaulting to one smoothed frame when t is −1, and never
        /// below height 0.126.
        /// </summary>
        public Vector3 GetNextPosition(float t = -1)
        {
            if (t == -1) t = Time.smoothDeltaTime; 
            Vector3 p = states[stateIndex].position + GetVelocity() * t + 0.5f * (gravity + GetConstantAcceleration()) * (t * t);
            p.y = Mathf.Max(0.126f, p.y);
            return p;
        }

        public Vector3 GetVelocity()
        {
            return velocity * timeMultiplier;
        }

        public Vector3 GetConstantAcceleration()
        {
            return constAccel * timeMultiplier;
        }

        public Vector3 GetGravity() {
            return gravity * timeMultiplier;
        }

        /// <summary>
        /// Predicts the position t seconds ahead. Direct shots drop the vertical velocity and
        /// lateral curve. When the shot starts in the future, the wait until start is taken off t,
        /// and the height is floored at 0.126.
        /// </summary>
        public Vector3 GetFuturePositionInTime(float t)
        {
            var gravity = lastHit.lastShotData.directShot ? this.gravity : this.gravity + constAccel;
            var velocity = lastHit.lastShotData.directShot ? new Vector3(this.velocity.x, 0, this.velocity.z) : this.velocity;

            t -= Mathf.Clamp((startShotTime - TimeManager.time), 0, float.MaxValue);

            Vector3 p = states[stateIndex].position + velocity * t + 0.5f * gravity * (t * t);
            p.y = Mathf.Max(0.126f, p.y);

            return p;
        }

        /// <summary>
        /// Same prediction as GetFuturePositionInTime, but from the transform position and with no
        /// start-delay adjustment.
        /// </summary>
        public Vector3 GetFuturePositionInTimeUnClamped(float t)
        {
            var gravity = lastHit.lastShotData.directShot ? this.gravity : this.gravity + constAccel;
            var velocity = lastHit.lastShotData.directShot ? new Vector3(this.velocity.x, 0, this.velocity.z) : this.velocity;

            Vector3 p = transform.position + velocity * t + 0.5f * gravity * (t * t);
            p.y = Mathf.Max(0.126f, p.y);

            return p;
        }

        /// <summary>
        /// Returns the position of the first ring slot whose timestamp and its successor's straddle
        /// now − t; the zero vector when no pair does.
        /// </summary>
        public Vector3 GetHistoryPositionInTime(float t)
        {
            var deepNow = TimeManager.time - t;
            for (int i = 0; i < kStatesCount; ++i)
            {
                if ((states[i].time > deepNow && states[(i + 1) % kStatesCount].time < deepNow) ||
                    (states[i].time < deepNow && states[(i + 1) % kStatesCount].time > deepNow))
                {
                    return states[i].position;
                }
            }

            return Vector3.zero;
        }

        /// <summary>
        /// Divides by the full 3D speed in simulation time, not by the horizontal speed or by
        /// GetVelocity.
        /// </summary>
        public float GetTimeFor2dDisplacement(float magnitude)
        {
            var t = magnitude / velocity.magnitude;
            return t;
        }

        private PlayerShots.ShotData _shotData;
        /// <summary>
        /// Waits timeOffset seconds, then starts the shot with the given multiplier and no further
        /// offset.
        /// </summary>
        public IEnumerator ShotDelayed(PlayerShots.ShotData shotData, float timeMult, float timeOffset)
        {
            yield return new WaitForSeconds(timeOffset);
            Shot(shotData, timeMult, 0);
        }

        /// <summary>
        /// Only the target and window are stored; the override takes effect in move only while
        /// canUseLerp is also true.
        /// </summary>
        public void LerpToPosition(Vector3 target, float startTime, float endTime, float stayTime)
        {
            lerpToPos = true;
            lerpEndTime = endTime;
            lerpStartTime = startTime;
            lerpToTarget = target;
        }

        /// <summary>
        /// Computes the launch without touching the flags or timers that Shot resets. Direct shots
        /// fly straight to finalTarget with a vertical boost from gravity, slowdown, parabola
        /// strength and shot strength. Other shots use the ballistic solution toward target.
        /// </summary>
        public void PrepareShot(PlayerShots.ShotData shotData, float timeMult = 1f, float startShotT = float.MaxValue)
        {
            timeMultiplier = timeMult;
            startShotTime = startShotT;

            stateIndex = 0;
            _shotData = shotData;

            states[stateIndex].position = shotData.start;

            if (shotData.directShot)
            {
                velocity = (shotData.finalTarget - shotData.start) / shotData.flyingTime;
                velocity.y = -Physics.gravity.y * (shotData.flyingTime / (1 + Soccer.directShotSlowdown)) * Soccer.directShotParabolaStrength * shotData.strength;
                var angularVelocityCoeff = 0.08f + 0.11f * shotData.strength;

                // Topspin for direct shots grows with strength: its coefficient runs from 0.08 at
                // strength 0 to 0.19 at strength 1.
                angularVelocity = Vector3.Cross(velocity, -Vector3.up * 0.126f * angularVelocityCoeff) * 62.988155f;
                gravity = Physics.gravity * Soccer.directShotGravityMultiplier;
                gravityState = GravityState.Fake;
            }
            else {
                velocity = calculateBestThrowSpeed(shotData.start, shotData.target, shotData.flyingTime, shotData.exitAngle, out gravity);
                // Strength scales the launch speed within ±shotMaxStrengthError, so strength 0.5
                // keeps the computed speed exactly.
                velocity *= Mathf.Lerp((1 - Soccer.shotMaxStrengthError), (1 + Soccer.shotMaxStrengthError), shotData.strength);

                var angularVelocityCoeff = 0f;
                var lateralVelocityCoeff = 0f;

                // Each distance band has its own spin and curve coefficients, and stronger or more
                // curved shots get less backward spin. For example, Near at strength 1 without
                // lateral force gives 0.165 − 0.091 = 0.074.
                switch (shotData.distance) {
                    case PlayerShots.Distance.Near:
                        lateralVelocityCoeff = 0.15E-02f;
                        angularVelocityCoeff = Mathf.Clamp01(0.165f - 0.091f * shotData.strength - shotData.lateralForce.magnitude * 0.005f);
                        break;

                    case PlayerShots.Distance.Mid:
                        lateralVelocityCoeff = 0.17E-02f;
                        angularVelocityCoeff = Mathf.Clamp01(0.17f - 0.091f * shotData.strength - shotData.lateralForce.magnitude * 0.009f);
                        if (stateData.gameType == GameplayManager.GameType.PenaltyKicks) {
                            angularVelocityCoeff = Mathf.Clamp01(0.19f - 0.081f * shotData.strength - shotData.lateralForce.magnitude * 0.009f);
                            lateralVelocityCoeff = 0.2E-02f;
                        }
                        break;

                    case PlayerShots.Distance.Far:
                        lateralVelocityCoeff = 0.17E-02f;
                        angularVelocityCoeff = Mathf.Clamp01(0.1f - 0.075f * shotData.strength - shotData.lateralForce.magnitude * 0.01f);
                        break;
                }

                angularVelocity = Vector3.Cross(velocity, -Vector3.up * 0.126f * angularVelocityCoeff + shotData.lateralForce * lateralVelocityCoeff) * 62.988155f;
                gravityState = GravityState.Fake;
                // The lateral force acts as a constant sideways acceleration until the first
                // collision.
                constAccel = shotData.lateralForce;
            }

            lastHit.lastShotData = shotData;
        }

        public void Shot(PlayerShots.ShotData shotData, bool isPlayer = true, bool isReplay = false) {
            Shot(shotData, 1f, 0, isPlayer, isReplay, false);
        }

        public void Shot(PlayerShots.ShotData shotData, float timeMult, bool isPlayer = true, bool isReplay = false) {
            Shot(shotData, timeMult, 0, isPlayer, isReplay, false);
        }

        /// <summary>
        /// Starts a shot. The launch is computed before the ring buffer is refilled, so every slot
        /// holds the prepared velocity and spin. The flight lasts flyingTime / timeMult; for
        /// example, 1.2 s at 0.5 runs 2.4 s.
        /// </summary>
        public void Shot(PlayerShots.ShotData shotData, float timeMult, float timeOffset, bool isPlayer = true, bool isReplay = false, bool prepared = false)
        {
            Manager<CrossbarChallengeManager>.Get().OnShotStart();
            Manager<BoxTakedownChallengeManager>.Get().OnShotStart();
            Manager<LuckyShotManager>.Get().OnShotStart(shotData.start);

            SoccerAnalyticsEvents.Instance.OnMatchShot(isPlayerBall, shotData);
            playerStats.AddShoot();

            // Unprepared shots are prepared at multiplier 1; the real multiplier is applied at the
            // end.
            if (!prepared)
                PrepareShot(shotData, 1f, float.MaxValue);

            ToggleCollision(true);
            shotByPlayer = isPlayer;
            replayMode = isReplay;
            // Keeps the previous shot's wall result so a replay can use the larger sweep radius.
            wasWallCollided = wallCollided;
            hasFireRing = false;
            wallCollided = false;
            gkCollided = false;
            isGoal = isOut = false;
            firstNetHit = true;
            hasHitTarget = false;
            hasHitCrossbar = false;
            lerpToPos = false;
            topPost = false;
            pole = false;
            canUseLerp = false;
            willHitWall = shotData.willHitWall;
            willBeBlocked = false;
            disableCamera = false;
            justGkColided = 0;

            Vector3 fw = stateData.wallManager.wallTransform.rotation * Vector3.forward;
            wallPlane = new Plane(fw, stateData.wallManager.wallTransform.position - fw * 0.4f);

            startLerpPos = Vector3.zero;
            trail.time = 0.5f;
            trailMaterial.SetColor("_TintColor", trailColor);
            trailCurrentColor = trailColor;
            physicsEnabled = true;
            startShotTime = TimeManager.time;
            startShotMatchTime = Manager<GameplayManager>.Get().GetMatchTime();
            timeMultiplier = 1f;
            invTimeMultiplier = 1f;
            shotOutcomeSent = false;
            hasPassGoal = false;

            lastTargetHitData.id = -1;

            endShotTime = startShotTime + shotData.flyingTime / timeMult;

            StartCoroutine(this.gameObject.GetComponent<BallSounds>().OnShot(-timeOffset));
            StartCoroutine(this.gameObject.GetComponent<BallEffects>().OnShot(this, -timeOffset));

            goalETA = shotData.flyingTime;
            flyingTime = shotData.flyingTime;
            ballInterpolationOffset = shotData.ballInterpolationOffset;
            accumulator = 0f;
            lastTimeOffset = timeOffset;

            for (var i = 0; i < kStatesCount; ++i) {
                states[i].position = shotData.start;
                states[i].velocity = velocity;
                states[i].rotation = transform.rotation;
                states[i].angularVelocity = angularVelocity;
                states[i].time = startShotTime;
            }

            stateIndex = 0;

            // A positive offset backdates the shot and immediately simulates the skipped time.
            // This catch-up runs with multiplier 1, since timeMultiplier is set only afterward.
            if (timeOffset > 0) {
                float dt = timeOffset;

                startShotTime -= timeOffset;
                endShotTime -= timeOffset;
                startShotMatchTime -= timeOffset;
                for (int j = 0; j < kStatesCount; ++j) {
                    states[j].time = startShotTime;
                }
                move(ref dt);
            }
            else if (timeOffset < 0) {
                startShotTime -= timeOffset;
                endShotTime -= timeOffset;
                startShotMatchTime -= timeOffset;
                for (int j = 0; j < kStatesCount; ++j) {
                    states[j].time = startShotTime;
                }
            }

            timeMultiplier = timeMult;
            invTimeMultiplier = 1 / timeMult;
            lastTimeUpdated = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Hides the trail and stops physics. The shot times are zeroed, and before the game starts
        /// the post-shot simulation time is cancelled too.
        /// </summary>
        public void UndoShot()
        {
            if (trail != null) {
                trail.time = 0f;
            }

            physicsEnabled = false;
            startShotTime = endShotTime = 0;

            if(!Manager<GameplayManager>.Get().gameStarted) {
                disableTime = 0;
            }
        }
        
        public void DisableCustomPhysics()
        {
            physicsEnabled = false;
        }

        public void SetPosition(Vector3 pos)
        {
            disableTime = 0;
            transform.position = pos;
        }

        public void clearTrail()
        {
            trail.time = 0;
            trail.Clear();
        }

        /// <summary>
        /// Must run before any shot: Shot, move and Update read stateData, and the goal-line
        /// position flag is read here once per game.
        /// </summary>
        public void OnStartGame(GameplayManager.StateData data)
        {
            stateData = data;
            useGoalCheckFix = ConfigurationManager.Instance.GetBool("goalCheckFixEnabled");
            playerStats.OnStartGame();
        }

        /// <summary>
        /// Applies a goalkeeper save. It estimates the contact point just off the ball toward its
        /// previous position and records it for OnHit listeners. It then bounces with friction and
        /// restitution 0.5 plus the keeper's extra force, and returns the contact time.
        /// </summary>
        public float OnGKImpact(Vector3 prevPos, Vector3 normal, float timestep, Vector3 extraForce, UseBounceForce useBounceForce)
        {
            lastHit.colliderType = ColliderType.Goalkeeper;
            lastHit.collider = null;
            lastHit.point = prevPos - normal * 0.126f + (GetPrevPositionTime() - GetPosition()).normalized * 0.126f * 1.1f;
            lastHit.normal = normal;
            lastHit.relativeVelocity = velocity;
            lastHit.thunderBonus = bonuses.thunderBonus;
            lastHit.goldBonus = bonuses.goldBonus;
            gkCollided = true;
            bounceFormGk = useBounceForce;
            justGkColided = isPlayerBall ? 1 : 0;
            disableCamera = true;

            gameObject.SendMessage("OnHit", lastHit, SendMessageOptions.DontRequireReceiver);
            return resolveCollision(prevPos, lastHit.point, normal, .5f, .5f, timestep, extraForce);
        }

        /// <summary>
        /// Steps the buffer back by offset. The newest state at or before newest time − offset
        /// becomes current, and the shot clock shifts by offset plus the gap. For example, newest
        /// 5.0 and offset 0.1 target 4.9; a state at 4.883 gives error 0.017 and a shift of 0.117.
        /// It returns false when physics is off or no state is old enough.
        /// </summary>
        public bool Rollback(float offset, out float error)
        {
            error = 0;
            if (!physicsEnabled)
                return false;

            var t = states[stateIndex].time - offset;
            for (int i = 1; i < kStatesCount; ++i)
            {
                var s = (stateIndex + kStatesCount - i) % kStatesCount;
                if (states[s].time <= t)
                {
                    stateIndex = s;

                    velocity = states[s].velocity;
                    angularVelocity = states[s].angularVelocity;
                    error = t - states[s].time;

                    offset += error;
                    goalETA += offset;
                    startShotTime += offset;
                    endShotTime += offset;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Caches the trail and its material, and marks the ball as the player's own when its tag
        /// is Ball.
        /// </summary>
        void Awake()
        {
            trail = GetComponent<TrailRenderer>();
            trail.time = 0;
            trailCurrentColor = trailColor;
            trailMaterial = trail.materials[0];

            targetsManager = Manager<TargetsManager>.Get();
            isPlayerBall = gameObject.CompareTag("Ball");
            physicsEnabled = false;

            bonuses = GetComponent<BallBonus>();
        }

        void OnEnable()
        {
            UndoShot();
        }

        BallState[] states = new BallState[kStatesCount];

        public Hit lastHit = new Hit();
        TargetHit lastTargetHitData = new TargetHit();
        Vector3 ballInterpolationOffset = Vector3.zero;
        /// <summary>
        /// Per-frame driver. It counts down disableTime, then returns early while paused, while
        /// Unity physics owns the ball, when idle, or before a delayed shot's start. Otherwise it
        /// simulates, reports the outcome once the flight plus a delay has passed, and places the
        /// visible ball.
        /// </summary>
        void Update()
        {
            var dt = TimeManager.deltaTime;
            var currTime = TimeManager.time;
            
            if (!stopEffectEnable)
            {
                disableTime -= dt;
            }
            if (Time.timeScale < Mathf.Epsilon)
            {
                return;
            }

            if (isUsingUnityPhysics)
            {
                return;
            }

            if ((!physicsEnabled && disableTime <= 0) || currTime < startShotTime)
            {
                return;
            }

            // While the stop effect is on no simulated time accrues, and the end time moves
            // forward instead, so the shot freezes without using up its flight.
            if (!stopEffectEnable)
            {
                accumulator += dt * timeMultiplier;
            }
            else
                endShotTime += dt;

            move(ref accumulator);

            if (currTime > endShotTime)
            {
                Manager<CrossbarChallengeManager>.Get().OnFlyingTimeEnded();

                // Grace period after the planned flight before the outcome is final: 1 s for
                // penalties and the goalkeeper mini-game, 0.73 s for target misses and
                // silhouettes, 0.8 s after a lucky-shot collision, 0.765 s otherwise.
                float delay = 0.765F;

                if (stateData.gameType == GameplayManager.GameType.PenaltyKicks || (stateData.gameType == GameplayManager.GameType.MiniGame && stateData.miniGameType == GameplayManager.MiniGameType.Goalkeeper)) {
                    delay = 1f;
                }

                if ((!hasHitTarget && stateData.gameType == GameplayManager.GameType.TargetZone) || (stateData.gameType == GameplayManager.GameType.MiniGame && stateData.miniGameType == GameplayManager.MiniGameType.TargetSilhouette)) {
                    delay = 0.73f;
                }

                if (stateData.gameType == GameplayManager.GameType.MiniGame && stateData.miniGameType == GameplayManager.MiniGameType.LuckyShot && Manager<LuckyShotManager>.Get().alreadyCollided) {
                    delay = 0.8f;
                }

                if (currTime > endShotTime + delay)
                {
                    Manager<CrossbarChallengeManager>.Get().OnShotEnd();

                    if (!isGoal)
                    {
                        playerStats.AddGoalMiss();
                    }

                    if (!hasHitTarget)
                    {
                        SoccerAnalyticsEvents.Instance.OnMatchTargetMiss(isPlayerBall);

                        playerStats.AddTargetMiss();
                        bonuses.SetThunderBonus(false, bonuses.thunderBonus);

                        // Mini-game misses cost a life in the silhouette game with a life limit,
                        // notify the box challenge when no box was hit, and close an ongoing lucky
                        // shot.
                        if (stateData.gameType == GameplayManager.GameType.MiniGame) {
                            if (stateData.miniGameData.minigameType == GameplayManager.MiniGameType.TargetSilhouette && stateData.miniGameData.useLifesLimit) {
                                UIRoot.Instance.IngamePage.UpdateLifes(-1);
                                UIRoot.Instance.IngamePage.ShowGeneralNotice(isGoal ? "ingame_miss" : "ingame_out", UIIngamePage.GeneralNoticeTypes.Negative);
                            }

                            if (stateData.miniGameType == GameplayManager.MiniGameType.BoxTakedown && !hasHitMinigameBox) {
                                Manager<BoxTakedownChallengeManager>.Get().OnShotMiss();
                            }

                            if (Manager<LuckyShotManager>.Get().ChallengeOnGoing) {
                                Manager<LuckyShotManager>.Get().OnShotEnded();
                            }
                        }
                    }

                    if (!hasHitCrossbar && stateData.gameType == GameplayManager.GameType.MiniGame && stateData.miniGameData.minigameType == GameplayManager.MiniGameType.Crossbar && stateData.miniGameData.useLifesLimit) {
                        UIRoot.Instance.IngamePage.UpdateLifes(-1);
                    }

                    // The ball keeps simulating for 2 more seconds with physics reported off, so
                    // it can roll on after the outcome.
                    trail.time = 0f;
                    disableTime = 2;

                    bool congratsEligible = stateData.gameType == GameplayManager.GameType.PenaltyKicks || stateData.gameType == GameplayManager.GameType.TargetZone || (stateData.gameType == GameplayManager.GameType.Quick && GameManager.BotEnabled);

                    if (!shotOutcomeSent && ServerConnection.Instance != null && !stateData.isPractice && congratsEligible) {
                        ServerConnection.Instance.SendShotOutcome(false, false, false, false, !isPlayerBall);
                        shotOutcomeSent = true;
                    }
                    
                    // In online penalty kicks the turn ends as a score or an out.
                    if(ServerConnection.Instance != null && !stateData.isPractice && stateData.gameType == GameplayManager.GameType.PenaltyKicks && physicsEnabled) {
                        if(!isGoal) {
                            ServerConnection.Instance.SendEndTurn(GameManager.EndTurnReason.Out, !isPlayerBall);
                        } else {
                            ServerConnection.Instance.SendEndTurn(GameManager.EndTurnReason.Score, !isPlayerBall);
                        }
                    }

                    if (isPlayerBall && physicsEnabled && stateData.gameType != GameplayManager.GameType.MiniGame && !stateData.isPractice) {
                        SendShotAchievementEvent();
                    }

                    physicsEnabled = false;
                }
            }
            
            updateGraphics(currTime);

            // An opponent's penalty saved by the keeper has its trail tinted gradually toward
            // trailColor2.
            if (!isPlayerBall && gkCollided && stateData.gameType == GameplayManager.GameType.PenaltyKicks)
            {
                trailCurrentColor = Color.Lerp(trailCurrentColor, trailColor2, Time.deltaTime * 1.25f);
                trailMaterial.SetColor("_TintColor", trailCurrentColor);
            }
        }

        /// <summary>
        /// Reports the finished shot to the achievements system with its settings, bonuses,
        /// contacts and ball. In goal-based modes the result is goal or not; otherwise it is the
        /// hit target part, or −1 with no target.
        /// </summary>
        private void SendShotAchievementEvent() {
            Dictionary<string, object> custom_param = new Dictionary<string, object>();
            custom_param.Add("tierMode", (int)GameManager.Instance.CurrentGameplay);
            custom_param.Add("thunder", stateData.ballBonus.thunderBonus);
            custom_param.Add("lucky", stateData.ballBonus.goldBonus);
            custom_param.Add("speed", lastHit.lastShotData.speed);
            custom_param.Add("strength", lastHit.lastShotData.strength);
            custom_param.Add("lateral", lastHit.lastShotData.lateralForce.magnitude);
            custom_param.Add("directShot", lastHit.lastShotData.directShot);
            custom_param.Add("distance", (int) lastHit.lastShotData.distance);
            custom_param.Add("positionIndex", lastHit.lastShotData.positionIndex);
            custom_param.Add("topPost", topPost);
            custom_param.Add("pole", pole);
            custom_param.Add("isSpecial", lastHit.lastShotData.isSpecial);
            custom_param.Add("wallHit", wallCollided);
            custom_param.Add("keept", gkCollided);
            custom_param.Add("out", isOut);
            custom_param.Add("ballId", Manager<BallsManager>.Get().CurrentBall != null ? Manager<BallsManager>.Get().CurrentBall.BallData.id : 5000);
            custom_param.Add("ballCategory", Manager<BallsManager>.Get().CurrentBall != null ? Manager<BallsManager>.Get().CurrentBall.BallData.category : BallJsonData.BallCategory.common);

            if (stateData.gameType == GameplayManager.GameType.PenaltyKicks || stateData.gameType == GameplayManager.GameType.MiniGame && stateData.miniGameType == GameplayManager.MiniGameType.Goalkeeper) {
                custom_param.Add("result", isGoal ? 1 : 0);
                custom_param.Add("targetType", -1);
                custom_param.Add("targetMoving", -1);
            }
            else {
                custom_param.Add("result", lastTargetHitData.id == -1 ? -1 : (int)lastTargetHitData.part);
                custom_param.Add("targetType", lastTargetHitData.id == -1 ? -1 : (int)lastTargetHitData.target.targetType);
                if (lastTargetHitData.target is PlaceableTargetBase && lastTargetHitData.id != -1 && lastTargetHitData.movingTarget) {
                    custom_param.Add("targetMoving", true);
                }
                else {
                    custom_param.Add("targetMoving", false);
                }
            }
            
            AchievementsManager.Instance.AchievementEvent<shot>(custom_param);
        }

        

        /// <summary>
        /// Details of the latest contact, passed with every OnHit message. lastShotData persists
        /// across contacts and holds the shot being flown.
        /// </summary>
        public class Hit
        {
            public ColliderType colliderType;
            public TargetPart targetPart;
            public TargetType targetType;
            public Collider collider;
            public Vector3 point;
            public Vector3 normal;
            public Vector3 relativeVelocity;
            public bool thunderBonus;
            public bool goldBonus;
            public PlayerShots.ShotData lastShotData;
        }

        /// <summary>
        /// One ring-buffer entry; time is the unscaled timestamp used for interpolation, history
        /// lookups and Rollback.
        /// </summary>
        struct BallState
        {
            public Vector3 position;
            public Vector3 velocity;
            public Quaternion rotation;
            public Vector3 angularVelocity;
            public float time;
        }

        private enum GravityState
        {
            Fake,
            LerpToNormal,
            Normal
        }

        private enum PhysicsState
        {
            Normal,
            Rolling
        }

        public enum ColliderType
        {
            Ground,
            Net,
            Target,
            Other,
            Goalkeeper,
            Wall,
            Pole,
            NoFeedback
        }

        /// <summary>
        /// Prepares the ball for the box challenge with a sphere collider and a kinematic,
        /// gravity-free Rigidbody of mass 0.5, adding either one if missing.
        /// </summary>
        public void OnChallengeStarting() {
            cachedSphereCollider = GetComponent<SphereCollider>();
            if (cachedSphereCollider == null) {
                cachedSphereCollider = gameObject.AddComponent<SphereCollider>();
            }
            cachedBallRB = gameObject.GetComponent<Rigidbody>();
            if (cachedBallRB == null) {
                cachedBallRB = gameObject.AddComponent<Rigidbody>();
            }

            cachedBallRB.useGravity = false;
            cachedBallRB.isKinematic = true;
            cachedBallRB.mass = 0.5f;
        }

        public void OnChallengeStart() {}

        /// <summary>
        /// Removes the collider and Rigidbody, but only when a Rigidbody was cached.
        /// </summary>
        public void OnChallengeEnded() {
            if (cachedBallRB != null) {
                if (cachedSphereCollider != null) {
                    Destroy(cachedSphereCollider);
                }
                if (cachedBallRB != null) {
                    Destroy(cachedBallRB);
                }

                cachedBallRB = null;
                cachedSphereCollider = null;
            }
        }

        private Rigidbody cachedBallRB;
        private SphereCollider cachedSphereCollider;
        /// <summary>
        /// Hands the ball to the Rigidbody on a box hit, and Update stops the custom simulation
        /// from then on. The first hit on a base box mirrors the travel direction off the contact
        /// normal, at the speed of the last step divided by frame time. Other hits keep the current
        /// velocity, scaled by bouncinessCoeff.
        /// </summary>
        public void OnBoxHit(Collision collision, MinigameBox box, bool isFirstHit) {
            var currPos = GetPosition();
            var prevPos = GetPrevPosition();
            var currVel = GetVelocity();


            cachedBallRB.isKinematic = false;
            cachedBallRB.useGravity = true;
            hasHitMinigameBox = true;
            isUsingUnityPhysics = true;
            
            if (isFirstHit && box.IsBase) {
                var vInit = (prevPos - currPos).normalized;
                var vFinal = -Vector3.Reflect(vInit, collision.contacts[0].normal);

                float ts = TimeManager.deltaTime;
                Vector3 hitVelocity = (currPos - prevPos) / ts;
                Vector3 unityVel = hitVelocity * bouncinessCoeff;
                cachedBallRB.velocity = vFinal.normalized * unityVel.magnitude;
            }
            else {
                cachedBallRB.velocity = currVel * bouncinessCoeff;
            }
        }

        private bool isUsingUnityPhysics = false;
        private bool hasHitMinigameBox = false;
        /// <summary>
        /// Ends a Rigidbody-driven shot, making the body kinematic and still, switching physics off
        /// and asking GameplayManager to prepare the next shot.
        /// </summary>
        public void OnShotEnded() {
            if (!isUsingUnityPhysics) {
                return;
            }

            if(cachedBallRB != null) {
                cachedBallRB.isKinematic = true;
                cachedBallRB.velocity = Vector3.zero;
                cachedBallRB.angularVelocity = Vector3.zero;
                cachedBallRB.useGravity = false;
            }

            isUsingUnityPhysics = false;
            physicsEnabled = false;
            Manager<GameplayManager>.Get().ForcePrepareShot();
        }

        public void OnShotStarting() {
            hasHitMinigameBox = false;
        }

        public Vector3 GetEntityPosition() {
            return GetPosition();
        }

        public Vector3 GetPreviousEntityPosition() {
            return GetPrevPosition();
        }
        
        /// <summary>
        /// While the Rigidbody is simulating its velocity is authoritative; otherwise the scaled
        /// simulated velocity.
        /// </summary>
        public Vector3 GetEntityVelocity() {
            if(cachedBallRB != null && !cachedBallRB.isKinematic) {
                return cachedBallRB.velocity;
            }
            return GetVelocity();
        }

        public void ForceEntityPosition(Vector3 newPosition) {
            transform.position = newPosition;
        }

        public void SetColliderActive(bool active) {
            if(cachedSphereCollider != null)
                cachedSphereCollider.enabled = active;
        }

        /// <summary>
        /// Switching on carries the current velocity, scaled by bouncinessCoeff, into the Rigidbody
        /// with drag 3. Switching off only acts if Unity physics was on, and leaves physicsEnabled
        /// as it was.
        /// </summary>
        public void SetUnityPhysics(bool active) {
            if(active) {
                var currVel = GetVelocity();
                cachedBallRB.isKinematic = false;
                cachedBallRB.useGravity = true;
                isUsingUnityPhysics = true;
                cachedBallRB.velocity = currVel * bouncinessCoeff;
                cachedBallRB.drag = 3f;
            } else {
                if (!isUsingUnityPhysics) {
                    return;
                }
                
                if(cachedBallRB != null) {
                    cachedBallRB.isKinematic = true;
                    cachedBallRB.velocity = Vector3.zero;
                    cachedBallRB.angularVelocity = Vector3.zero;
                    cachedBallRB.useGravity = false;
                }
                isUsingUnityPhysics = false;
            }
        }
    }
}
