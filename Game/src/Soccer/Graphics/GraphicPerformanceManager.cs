/*
 * At game start, asks the device evaluator for a performance group and switches each high-detail
 * object on only when that group is at least highDetailMinGroup.
 */
using UnityEngine;

namespace Soccer.Graphics
{
    // Sets the match's graphic details from the device's performance group.
    public class GraphicPerformanceManager : Manager<GraphicPerformanceManager>
    {
        public GameObject[] highDetailObjects = new GameObject[0];
        public int highDetailMinGroup = 2;

        public int AppliedGroup { get; private set; } = -1;

        public void OnStartGame()
        {
            DevicePerformanceEvaluator evaluator = Manager<DevicePerformanceEvaluator>.Get();
            // Without an evaluator the group is taken as highDetailMinGroup, so the objects stay
            // on. With group 1 and the default minimum of 2, they are switched off.
            AppliedGroup = evaluator != null ? evaluator.GetPerformanceGroup() : highDetailMinGroup;
            foreach (GameObject go in highDetailObjects)
            {
                if (go != null)
                    go.SetActive(AppliedGroup >= highDetailMinGroup);
            }
        }
    }
}
