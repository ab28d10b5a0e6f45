using UnityEngine;

    /// <summary>
    /// Pins itself and its receiver flat every frame after animation, so the receiver stays level
    /// on the ground under this object whatever the parent's rotation or height.
    /// </summary>
    public class ProjectedShadow : MonoBehaviour {

        //!
        //! @brief A reference to the Transform
        //! component of the shadow receiver.
        //!
        public Transform receiver;

        private void LateUpdate() {
            // Fixed world rotation, so parent tilt never reaches the shadow.
            transform.rotation = Quaternion.Euler (90, 0, 0);

            // The receiver will always be facing upward:
            receiver.rotation = Quaternion.Euler (90, 0, 0);

            // Keep the receiver directly under this object:
            receiver.localPosition = Vector3.zero;

            // Align the vertical position of the
            // receiver here:
            receiver.position = new Vector3 (
                    receiver.position.x,
                    0,
                    receiver.position.z
            );
        }
    }
