/*
 * Places the camera from shared match state according to the current CamStates value. SetState
 * repositions the camera once, and LateUpdate repositions it every frame only in the ball-follow
 * states, so preparation views stay fixed once set. Init must hand over the state data first:
 * nothing moves while that data or its goal centre is missing. Striker views sit behind a point on
 * the line to the goal, while goalkeeper views sit behind the goal looking toward the field and
 * take their field of view from the goalkeeper configuration.
 */
using UnityEngine;

namespace Soccer.Cameras
{
    public class CameraManager : Manager<CameraManager>
    {
        public Camera cam;
        public CameraShake shake;
        public float strikerDistance = 4.5f;
        public float strikerHeight = 1.8f;
        public float followDistance = 3.5f;
        public float goalkeeperDistance = 1.5f;
        public float goalkeeperHeight = 1.4f;
        public GoalkeeperCamConfig goalkeeperCamConfig = new GoalkeeperCamConfig(1.5f, 1.4f, 10f, 60f, 0.5f, 0f, 0.5f);

        GameplayManager.StateData data;

        public CamStates State { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            if (cam == null)
                cam = GetComponent<Camera>();
            if (shake == null)
                shake = GetComponent<CameraShake>() ?? gameObject.AddComponent<CameraShake>();
        }

        public void Init(GameplayManager.StateData data)
        {
            this.data = data;
            if (cam == null)
                cam = GetComponent<Camera>();
        }

        /// <summary>
        /// Returns the one stored configuration; it does not vary by state here.
        /// </summary>
        public GoalkeeperCamConfig GetCurrentCamFovData()
        {
            return goalkeeperCamConfig;
        }

        public void SetState(CamStates state)
        {
            State = state;
            UpdateCamera();
        }

        void LateUpdate()
        {
            if (State == CamStates.StrikerBallFollow || State == CamStates.StrikerBallReplayFollow ||
                State == CamStates.StrikerBallLuckyShotFollow || State == CamStates.GoalkeeperBallFollow)
            {
                UpdateCamera();
            }
        }

        void UpdateCamera()
        {
            if (data == null || data.goalCenter == null)
                return;

            Vector3 goal = data.goalCenter.position;
            switch (State)
            {
                case CamStates.PrepareStriker:
                case CamStates.PrepareStrikerReplay:
                    if (data.playerShots != null)
                        PlaceBehind(data.playerShots.startPosition, goal, strikerDistance, strikerHeight);
                    break;
                case CamStates.StrikerBallFollow:
                case CamStates.StrikerBallReplayFollow:
                case CamStates.StrikerBallLuckyShotFollow:
                    if (data.ballPhysics != null)
                    {
                        Vector3 ball = data.ballPhysics.transform.position;
                        Vector3 dir = goal - ball;
                        dir.y = 0f;
                        // Distances are compared on the ground plane; once the ball is within
                        // followDistance of the goal (e.g. 3 m with 3.5), the camera stops moving
                        // and holds its last place.
                        if (dir.sqrMagnitude > followDistance * followDistance)
                            PlaceBehind(ball, goal, followDistance, strikerHeight);
                    }
                    break;
                case CamStates.PrepareGoalkeeper:
                case CamStates.GoalkeeperBallFollow:
                    {
                        // Without a field centre, a point 20 units out along the goal's forward
                        // axis gives the direction.
                        Vector3 field = data.fieldCenter != null ? data.fieldCenter.position : goal - data.goalCenter.forward * 20f;
                        Vector3 dir = field - goal;
                        dir.y = 0f;
                        dir.Normalize();
                        // The camera stands goalkeeperDistance behind the goal centre, on the side
                        // away from the field, raised by goalkeeperHeight and facing the field
                        // level.
                        transform.position = goal - dir * goalkeeperDistance + Vector3.up * goalkeeperHeight;
                        transform.rotation = Quaternion.LookRotation(dir);
                        if (cam != null)
                            cam.fieldOfView = goalkeeperCamConfig.camFovValue;
                    }
                    break;
            }
        }

        void PlaceBehind(Vector3 from, Vector3 to, float distance, float height)
        {
            Vector3 dir = to - from;
            dir.y = 0f;
            // Keeps the previous pose when the two points nearly coincide on the ground plane,
            // where no direction can be formed.
            if (dir.sqrMagnitude < 1e-6f)
                return;
            dir.Normalize();
            // E.g. distance 4.5 and height 1.8 put the camera 4.5 back from the start point and
            // 1.8 up, then aim it at the target, so it looks slightly down.
            transform.position = from - dir * distance + Vector3.up * height;
            transform.rotation = Quaternion.LookRotation(to - transform.position);
        }
    }
}
