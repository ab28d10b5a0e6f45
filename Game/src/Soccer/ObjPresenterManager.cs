/*
 * The turn is a single yaw angle in degrees. Drag adds to it and Update eases it back to zero.
 * Apply sets it about the local up axis, on top of the rotation the object had when InitObject was
 * called. Callers choose the object with InitObject before dragging and let it go with Reset.
 */
using UnityEngine;

namespace Soccer
{
    /// <summary>
    /// Shows a 3D object (the player's striker) on the main page, turning it by the drag the
    /// player gives and easing it back to its front view.
    /// </summary>
    public class ObjPresenterManager : Manager<ObjPresenterManager>
    {
        public float returnSpeed = 4f;

        /// <summary>
        /// A 40-pixel drag turns the object 20 degrees.
        /// </summary>
        public float dragDegreesPerPixel = 0.5f;

        private Transform presented;

        /// <summary>
        /// The front view, taken from the object's local rotation when InitObject runs.
        /// </summary>
        private Quaternion initialRotation = Quaternion.identity;

        private float yaw;

        public Transform Presented
        {
            get { return presented; }
        }

        public float Yaw
        {
            get { return yaw; }
        }

        public void InitObject(Component obj)
        {
            presented = obj != null ? obj.transform : null;
            if (presented != null)
            {
                initialRotation = presented.localRotation;
            }
            yaw = 0f;
        }

        public void Drag(float deltaPixels)
        {
            yaw += deltaPixels * dragDegreesPerPixel;
            Apply();
        }

        public void Reset()
        {
            // Runs before presented is cleared, so the object is left at its front view.
            ResetRotInstant();
            presented = null;
        }

        public void ResetRotInstant()
        {
            yaw = 0f;
            Apply();
        }

        private void Update()
        {
            if (presented == null || Mathf.Approximately(yaw, 0f))
            {
                return;
            }
            // Moves yaw a share of the way to zero each frame. At 60 frames per second the share
            // is 4/60 ≈ 0.067, so 20 degrees becomes about 18.7 on the next frame.
            yaw = Mathf.Lerp(yaw, 0f, Mathf.Clamp01(Time.deltaTime * returnSpeed));
            // Snaps to zero so the eased value stops shrinking forever and Update can stop
            // applying it.
            if (Mathf.Abs(yaw) < 0.01f)
            {
                yaw = 0f;
            }
            Apply();
        }

        private void Apply()
        {
            if (presented != null)
            {
                presented.localRotation = initialRotation * Quaternion.Euler(0f, yaw, 0f);
            }
        }
    }
}
