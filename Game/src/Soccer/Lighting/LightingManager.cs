/*
 * Keeps the current lighting state and turns this object to the Euler angles set for that state.
 */
using UnityEngine;

namespace Soccer.Lighting
{
    public class LightingManager : Manager<LightingManager>
    {
        public Light sunLight;
        public Vector3 strikerRotation = new Vector3(50f, -30f, 0f);
        public Vector3 goalkeeperRotation = new Vector3(50f, 150f, 0f);

        public LightStates State { get; private set; }

        /// <summary>
        /// None only records the state, and the rotation stays as it was. The angles are in degrees
        /// and turn this object's own transform.
        /// </summary>
        public void SetState(LightStates state)
        {
            State = state;
            if (state == LightStates.Striker)
            {
                transform.rotation = Quaternion.Euler(strikerRotation);
            }
            else if (state == LightStates.Goalkeeper)
            {
                transform.rotation = Quaternion.Euler(goalkeeperRotation);
            }
        }
    }
}
