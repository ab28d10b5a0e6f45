using UnityEngine;

namespace Soccer
{
    // The free-kick wall's sliding: it goes side to side around its base position, displacement
    // metres each way, speed radians per second.
    public class FreeKickWall : MonoBehaviour
    {
        public bool moving;
        public float speed = 1.5f;
        public float displacement = 1f;
        public float startTime;

        Vector3 basePosition;
        bool hasBase;

        public void SetBase(Vector3 position, float matchTime)
        {
            basePosition = position;
            hasBase = true;
            startTime = matchTime;
            transform.position = position;
        }

        public Vector3 GetFutureWallWorldPosition(float matchTime)
        {
            if (!hasBase)
                return transform.position;
            if (!moving)
                return basePosition;
            return basePosition + transform.right * (Mathf.Sin((matchTime - startTime) * speed) * displacement);
        }

        public void ResetOffset()
        {
            if (hasBase)
                transform.position = basePosition;
        }

        // Moves the wall towards where it has to be at matchTime, at rate per second.
        public void SmothOffsetToTime(float matchTime, float rate)
        {
            Vector3 target = GetFutureWallWorldPosition(matchTime);
            transform.position = Vector3.Lerp(transform.position, target, Mathf.Clamp01(rate * Time.deltaTime));
        }

        public void UpdatePosition(float matchTime)
        {
            if (hasBase && moving)
                transform.position = GetFutureWallWorldPosition(matchTime);
        }
    }
}
