/*
 * Turns a goalkeeper tap or click into a dive point and queues it. While inputs are enabled,
 * Update takes the first touch, or the left mouse button, on the frame it goes down. It casts a
 * ray from the camera manager's camera through that screen point and meets it with a plane whose
 * normal is the goal centre's forward axis, placed lineOffset in front of the goal centre. The hit
 * point goes to RequestPlunge, which raises plungeRequested at once and also keeps the point until
 * a caller takes it with TakePendingPlunge.
 */
using UnityEngine;

namespace Soccer.Goalkeeper
{
    // The player's taps as goalkeeper: a tap on the goal mouth asks for a dive to that point.
    public class GoalkeeperInputs : MonoBehaviour
    {
        public bool inputsEnabled;

        public event System.Action<Vector3> plungeRequested;

        bool pending;
        Vector3 pendingTarget;

        public void EnableInputs()
        {
            inputsEnabled = true;
        }

        public void DisableInputs()
        {
            inputsEnabled = false;
        }

        public void ResetInputs()
        {
            pending = false;
        }

        public void RemoveAllEvents()
        {
            plungeRequested = null;
        }

        // Asks for a dive to a point of the goal mouth (world space).
        public void RequestPlunge(Vector3 target)
        {
            if (!inputsEnabled)
                return;
            pending = true;
            pendingTarget = target;
            if (plungeRequested != null)
                plungeRequested(target);
        }

        /// <summary>
        /// Consumes the queued point and returns true once per request, then clears pending; when
        /// it returns false, target still gets the last point stored.
        /// </summary>
        public bool TakePendingPlunge(out Vector3 target)
        {
            target = pendingTarget;
            if (!pending)
                return false;
            pending = false;
            return true;
        }

        void Update()
        {
            if (!inputsEnabled)
                return;
            bool down = Input.touchCount > 0 ? Input.GetTouch(0).phase == TouchPhase.Began : Input.GetMouseButtonDown(0);
            if (!down)
                return;
            Vector2 screen = Input.touchCount > 0 ? Input.GetTouch(0).position : (Vector2)Input.mousePosition;

            GameplayManager manager = Manager<GameplayManager>.Get();
            if (manager == null)
                return;
            GameplayManager.StateData data = manager.GetStateData();
            // Any missing scene reference skips the tap without queuing anything.
            if (data == null || data.cameraManager == null || data.cameraManager.cam == null || data.goalCenter == null)
                return;
            Ray ray = data.cameraManager.cam.ScreenPointToRay(screen);
            Plane plane = new Plane(data.goalCenter.forward, data.goalCenter.position + data.goalCenter.forward * data.goalkeeper.lineOffset);
            float distance;
            // A ray that never meets the plane, such as one parallel to it, gives no dive.
            if (plane.Raycast(ray, out distance))
                RequestPlunge(ray.GetPoint(distance));
        }
    }
}
