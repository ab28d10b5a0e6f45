using UnityEngine;

namespace Soccer.Player
{
    // The shot tables: how a swipe's measures turn into flying time, height, exit angle and
    // curve of a shot, per game type and kick-off distance.
    public static class ShotsUtils
    {
        // Flying time in seconds of the fastest and the slowest shot from each distance.
        static readonly float[] minFlyingTime = { 0.55f, 0.7f, 0.85f };
        static readonly float[] maxFlyingTime = { 1.1f, 1.35f, 1.6f };
        static readonly float[] minFlyingTimePenalty = { 0.45f, 0.55f, 0.7f };
        static readonly float[] maxFlyingTimePenalty = { 0.9f, 1.1f, 1.3f };

        // Arrival angle of the ball at the target, in degrees below the horizontal, for the
        // slowest and the fastest shot.
        static readonly float[] slowArrivalAngle = { -24f, -26f, -28f };
        static readonly float[] fastArrivalAngle = { -8f, -9f, -10f };

        // Swipe rise, in inches, that reaches the top of the goal.
        const float fullHeightSwipe = 2.2f;
        const float minShotHeight = 0.3f;
        const float maxShotHeight = 2.9f;

        // Curve: metres of drift per pixel of bend, and the largest drift.
        const float driftPerPixel = 0.02f;
        const float maxDrift = 2.4f;

        static int Index(PlayerShots.Distance distance)
        {
            return Mathf.Clamp((int)distance, 0, 2);
        }

        // Returns the flying time of a perfectly timed swipe and gives the range the swipe's
        // quickness can choose from. Power shortens the flight, a far post (scale 1) lengthens it.
        public static float GetPerfectTouchSpeed(GameplayManager.GameType gameType, PlayerShots.Distance distance, Soccer.ShotAnim anim, int positionIndex, float scale, int power, int curve, int accuracy, out float speedMin, out float speedMax, float lateralInput)
        {
            int i = Index(distance);
            bool penalty = gameType == GameplayManager.GameType.PenaltyKicks;
            float min = penalty ? minFlyingTimePenalty[i] : minFlyingTime[i];
            float max = penalty ? maxFlyingTimePenalty[i] : maxFlyingTime[i];

            float powerFactor = 1f - 0.025f * Mathf.Clamp(power - 1, 0, 10);
            float distanceFactor = 1f + 0.08f * Mathf.Clamp01(scale);
            float curveFactor = 1f + 0.05f * Mathf.Clamp01(Mathf.Abs(lateralInput) / 100f);

            speedMin = min * powerFactor * distanceFactor * curveFactor;
            speedMax = max * powerFactor * distanceFactor * curveFactor;
            return Mathf.Lerp(speedMin, speedMax, 0.5f);
        }

        // Height in metres at the goal of a swipe that rose swipeRise pixels on the screen.
        public static float GetShotHeight(GameplayManager.GameType gameType, PlayerShots.Distance distance, float swipeRise)
        {
            float inches = InputUtils.PixelsToInches(Mathf.Max(swipeRise, 0f));
            float t = Mathf.Clamp01(inches / fullHeightSwipe);
            float top = gameType == GameplayManager.GameType.PenaltyKicks ? maxShotHeight - 0.2f : maxShotHeight;
            return Mathf.Lerp(minShotHeight, top, t);
        }

        // exitAngle is the arrival angle of the slowest shot, fastAngle the one of the fastest.
        public static void GetExitAngles(GameplayManager.GameType gameType, PlayerShots.Distance distance, Soccer.ShotAnim anim, float shotHeight, out float exitAngle, out float fastAngle)
        {
            int i = Index(distance);
            float heightFactor = Mathf.Lerp(0.8f, 1.2f, Mathf.InverseLerp(minShotHeight, maxShotHeight, shotHeight));
            float animFactor = anim != null ? anim.heightMultiplier : 1f;
            exitAngle = slowArrivalAngle[i] * heightFactor * animFactor;
            fastAngle = fastArrivalAngle[i] * heightFactor * animFactor;
        }

        // Twice the sideways drift, in metres, that the swipe's bend asks for. Curve stat and the
        // distance to the goal widen it.
        public static float GetLateralForce(int curve, GameplayManager.GameType gameType, Soccer.ShotAnim anim, float lateralInput, float distanceToGoal, float flyingTime, PlayerShots.Distance distance)
        {
            float curveFactor = 1f + 0.08f * Mathf.Clamp(curve - 1, 0, 10);
            float distanceFactor = Mathf.Clamp(distanceToGoal / 20f, 0.5f, 1.5f);
            float animFactor = anim != null ? anim.curveMultiplier : 1f;
            if (gameType == GameplayManager.GameType.PenaltyKicks)
                distanceFactor *= 0.6f;
            float drift = Mathf.Clamp(lateralInput * driftPerPixel * curveFactor * distanceFactor * animFactor, -maxDrift, maxDrift);
            return 2f * drift;
        }
    }
}
