/*
 * Each frame after animation, turns a head transform part of the way toward the target.
 */
using UnityEngine;

namespace Soccer.Goalkeeper
{
    // Keeps the goalkeeper's head on the ball.
    public class LookAtTarget : MonoBehaviour
    {
        public Transform head;
        public Transform target;
        public float turnSpeed = 8f;

        void LateUpdate()
        {
            if (head == null || target == null)
                return;
            Vector3 dir = target.position - head.position;
            if (dir.sqrMagnitude < 1e-6f)
                return;
            // At 60 frames per second the factor is 8 × 1/60 ≈ 0.13, so the head closes about 13%
            // of the remaining angle each frame.
            head.rotation = Quaternion.Slerp(head.rotation, Quaternion.LookRotation(dir), Mathf.Clamp01(turnSpeed * Time.deltaTime));
        }
    }
}
