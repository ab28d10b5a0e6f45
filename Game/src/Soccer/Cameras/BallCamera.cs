/*
 * Declares an empty ball camera component and a plain struct of goalkeeper camera tuning values.
 */
using UnityEngine;

namespace Soccer.Cameras
{
    /// <summary>
    /// Lists the component under Soccer/Cameras in Unity's Add Component menu.
    /// </summary>
    [AddComponentMenu("Soccer/Cameras/BallCamera")]
    public class BallCamera : MonoBehaviour
    {
    }

    public struct GoalkeeperCamConfig
    {
        public float camPosDir;
        public float camPosUp;
        public float camLookDir;
        public float camFovValue;
        public float sidePosDisplace;
        public float centerPosDisplace;
        public float netAlpha;
        public Vector3 displace;

        /// <summary>
        /// Sets every field from its arguments except displace, which starts at Vector3.zero
        /// because a struct constructor must assign all fields.
        /// </summary>
        public GoalkeeperCamConfig(float camPosDir, float camPosUp, float camLookDir, float camFovValue, float sidePosDisplace, float centerPosDisplace, float netAlpha)
        {
            this.camPosDir = camPosDir;
            this.camPosUp = camPosUp;
            this.camLookDir = camLookDir;
            this.camFovValue = camFovValue;
            this.sidePosDisplace = sidePosDisplace;
            this.centerPosDisplace = centerPosDisplace;
            this.netAlpha = netAlpha;
            this.displace = Vector3.zero;
        }
    }
}
