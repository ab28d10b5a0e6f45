/*
 * Holds shared gameplay constants, tunable static values, the tables of shot animations and
 * fire-mode steps, and small helpers. The helpers pick a wind direction, test whether an object is
 * on screen, and convert between server message types and game enums. The static fields are
 * mutable and shared by every caller.
 */
using System;
using UnityEngine;

namespace Soccer
{
    public class Soccer
    {
        public enum AISkillLevel
        {
            very_easy,
            easy,
            medium,
            hard,
            very_hard,
            ultra_hard
        }

        public enum specialMoves
        {
            none,
            panenka,
            rabona,
            look_feint,
            stop_fake,
            left_right
        }

        public enum WindDirectionCriteria
        {
            All,
            NoUpwards
        }

        /// <summary>
        /// Describes one shot animation: the clip name, the impact time, the playback speed,
        /// whether the kicker looks at the target or fakes a look, and the special move.
        /// heightMultiplier and curveMultiplier are not set by the constructor, so they keep their
        /// default of 1.
        /// </summary>
        public class ShotAnim
        {
            public string name;
            public float impactTime;
            public float animationSpeed = 1f;
            public bool lookAtTarget;
            public bool fakeLook;
            public specialMoves specialMove;
            public float heightMultiplier = 1f;
            public float curveMultiplier = 1f;

            public ShotAnim(string name, float impactTime, float animationSpeed, bool lookAtTarget, bool fakeLook, specialMoves specialMove)
            {
                this.name = name;
                this.impactTime = impactTime;
                this.animationSpeed = animationSpeed;
                this.lookAtTarget = lookAtTarget;
                this.fakeLook = fakeLook;
                this.specialMove = specialMove;
            }
        }

        public class FireModeConfig
        {
            public float startProgress;
            public int extraPoints;
            public float decreaseMultiplier;

            public FireModeConfig(float startProgress, int extraPoints, float decreaseMultiplier)
            {
                this.startProgress = startProgress;
                this.extraPoints = extraPoints;
                this.decreaseMultiplier = decreaseMultiplier;
            }
        }

        // Field measures, in metres.
        public const float goalWidth = 7.32f;
        public const float goalHeight = 2.44f;
        public const float ballRadius = 0.11f;

        // PlayerPrefs key of the "switch shot position" option.
        public const string shotPos = "ShotPositionSwitch";

        public static float targetWindowTime = 0.1f;

        // Direct (low, driven) shots.
        public static float directShotSlowdown = 0.15f;
        public static float directShotParabolaStrength = 0.5f;
        public static float directShotGravityMultiplier = 0.6f;

        public static float shotMaxStrengthError = 0.05f;
        public static float shotMaxAngleErrorNear = 3f;
        public static float shotMaxAngleErrorMid = 4f;
        public static float shotMaxAngleErrorFar = 5f;
        public static float shotAngleTargetOffset = 1.5f;
        public static float lateralInputPower = 1f;

        public static int hitsToMoveNear = 2;
        public static int hitsToMoveMid = 2;
        public static int hitsToMoveDiastInWallMode = 1;

        // Share of the thunder charge kept from one combo to the next in target races.
        public static float comboDiminishingMultiplyer = 1f;

        public static float innerTargetThunderAmount = 0.5f;
        public static float outerTargetThunderAmount = 0.25f;

        /// <summary>
        /// There are five steps. Each step raises startProgress by 0.1, extraPoints by 5 and lowers
        /// decreaseMultiplier by 0.1, and index 0 adds nothing and keeps a multiplier of 1.
        /// </summary>
        public static FireModeConfig[] fireModeConfigs =
        {
            new FireModeConfig(0f, 0, 1f),
            new FireModeConfig(0.1f, 5, 0.9f),
            new FireModeConfig(0.2f, 10, 0.8f),
            new FireModeConfig(0.3f, 15, 0.7f),
            new FireModeConfig(0.4f, 20, 0.6f)
        };

        public static ShotAnim[] shotAnimations =
        {
            new ShotAnim("Shot_Normal", 0.5f, 1f, false, false, specialMoves.none),
            new ShotAnim("Shot_Curve", 0.55f, 1f, false, false, specialMoves.none),
            new ShotAnim("Shot_Power", 0.45f, 1.1f, false, false, specialMoves.none)
        };

        /// <summary>
        /// Each penalty animation is paired with the special move it plays. Only look_feint and
        /// left_right set fakeLook, and rabona does not look at the target.
        /// </summary>
        public static ShotAnim[] shotAnimationsPenalty =
        {
            new ShotAnim("Penalty_Normal", 0.6f, 1f, true, false, specialMoves.none),
            new ShotAnim("Penalty_LookFeint", 0.6f, 1f, true, true, specialMoves.look_feint),
            new ShotAnim("Penalty_Panenka", 0.7f, 1f, true, false, specialMoves.panenka),
            new ShotAnim("Penalty_Rabona", 0.65f, 1f, false, false, specialMoves.rabona),
            new ShotAnim("Penalty_StopFake", 0.9f, 1f, true, false, specialMoves.stop_fake),
            new ShotAnim("Penalty_LeftRight", 0.75f, 1f, true, true, specialMoves.left_right)
        };

        // Angle in whole degrees of the wind direction in the screen plane: 0 blows right, 90
        // down, 180 left and 270 up. A previous direction given is not repeated (at least 30
        // degrees apart).
        public static int GetRandomWindDirection(WindDirectionCriteria criteria = WindDirectionCriteria.All, int previous = -1)
        {
            // Random.Range with int arguments excludes its upper bound. So NoUpwards draws 0..180,
            // which covers right, down and left, and All draws 0..359.
            int max = criteria == WindDirectionCriteria.NoUpwards ? 181 : 360;
            int angle = UnityEngine.Random.Range(0, max);
            // The loop runs only when previous is 0 or more. DeltaAngle measures the shortest way
            // round, so 350 against a previous of 10 counts as 20 degrees apart and is drawn
            // again. After eight redraws, the last draw is returned as it is.
            for (int tries = 0; previous >= 0 && tries < 8 && Mathf.Abs(Mathf.DeltaAngle(angle, previous)) < 30f; ++tries)
                angle = UnityEngine.Random.Range(0, max);
            return angle;
        }

        public static bool IsVisibleFrom(Renderer renderer, Camera camera)
        {
            if (renderer == null || camera == null)
                return false;
            Vector3 v = camera.WorldToViewportPoint(renderer.transform.position);
            // z > 0 means the point is in front of the camera. Only the renderer's transform
            // position is tested, not its bounds.
            return v.z > 0f && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f;
        }

        public static Vector3 ToVector3(global::soccer.vector v)
        {
            if (v == null)
                return Vector3.zero;
            // A null server vector becomes Vector3.zero. The components are narrowed to float.
            return new Vector3((float)v.x, (float)v.y, (float)v.z);
        }

        public static Targets.TargetType ConvertTargetType(object type)
        {
            // Convert.ToInt32 returns 0 for null and throws for values that cannot be converted.
            // The result is cast by number, with no range check.
            return (Targets.TargetType)Convert.ToInt32(type);
        }

        public static Player.PlayerShots.Distance ConvertDistance(object distance)
        {
            return (Player.PlayerShots.Distance)Convert.ToInt32(distance);
        }

        public static global::soccer.shot_taken.distance_enum ConvertServerDistance(Player.PlayerShots.Distance distance)
        {
            // The cast goes by underlying number, so both enums must list their distances in the
            // same order.
            return (global::soccer.shot_taken.distance_enum)(int)distance;
        }
    }
}
