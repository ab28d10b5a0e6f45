/*
 * SetShotPos stores a shot point, and each frame after animation the head joint slerps toward it.
 * Nothing turns until a point is set. RequestReset stops the tracking, clears the feint and snaps
 * the head back to its rest local rotation.
 */
using UnityEngine;

namespace Soccer.Player
{
    // Turns the striker's head joint towards the point he shoots at; reversed looks to the
    // mirrored side (a feint).
    public class LookAtShotPos : MonoBehaviour
    {
        public Transform head;
        public bool reversed;
        public float turnSpeed = 8f;

        Vector3 shotPos;
        bool hasShotPos;
        bool local;

        public Vector3 ShotPos { get { return shotPos; } }

        public void SetShotPos(Vector3 position, bool localPosition)
        {
            shotPos = position;
            // A local point is in this object's space and is turned into world space each frame,
            // so it follows the body.
            local = localPosition;
            hasShotPos = true;
        }

        public void RequestReset()
        {
            hasShotPos = false;
            reversed = false;
            if (head != null)
                head.localRotation = Quaternion.identity;
        }

        void LateUpdate()
        {
            if (!hasShotPos || head == null)
                return;
            Vector3 target = local ? transform.TransformPoint(shotPos) : shotPos;
            Vector3 dir = target - head.position;
            if (reversed)
                dir = Vector3.Reflect(dir, transform.right);
            if (dir.sqrMagnitude < 1e-6f)
                return;
            head.rotation = Quaternion.Slerp(head.rotation, Quaternion.LookRotation(dir), Mathf.Clamp01(turnSpeed * Time.deltaTime));
        }
    }
}
