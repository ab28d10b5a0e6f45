using UnityEngine;

namespace Soccer.Targets
{
    // A round target hung in the goal mouth, facing the field (its forward axis points to the
    // field). A ball through it within innerRadius of its centre hits the Inner ring, within
    // outerRadius the Outer one.
    public class TargetBase : MonoBehaviour
    {
        public TargetType targetType = TargetType.Blue;
        public int id = -1;
        public float innerRadius = 0.2f;
        public float outerRadius = 0.45f;

        public bool IsHit { get; private set; }
        public int HitByPlayer { get; private set; }

        public Vector3 Center { get { return transform.position; } }
        public Vector3 Normal { get { return transform.forward; } }

        public virtual bool IsMoving { get { return false; } }

        public virtual Vector3 GetFutureWorldPosition(float matchTime)
        {
            return transform.position;
        }

        public bool GetPart(Vector3 point, float margin, out TargetPart part)
        {
            Vector3 offset = point - Center;
            offset -= Normal * Vector3.Dot(offset, Normal);
            float distance = offset.magnitude;
            part = TargetPart.Border;
            if (distance <= innerRadius + margin)
            {
                part = TargetPart.Inner;
                return true;
            }
            if (distance <= outerRadius + margin)
            {
                part = TargetPart.Outer;
                return true;
            }
            return false;
        }

        public virtual void OnHit(int playerId)
        {
            IsHit = true;
            HitByPlayer = playerId;
        }

        public virtual void ResetTarget()
        {
            IsHit = false;
            HitByPlayer = -1;
        }
    }
}
