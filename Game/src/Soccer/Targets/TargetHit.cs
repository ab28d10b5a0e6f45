using UnityEngine;

namespace Soccer.Targets
{
    // A ball through a target: which target, which ring, where. id is -1 when no target was hit.
    public struct TargetHit
    {
        public int id;
        public TargetPart part;
        public TargetBase target;
        public bool movingTarget;
        public Vector3 point;
        public int playerId;
    }
}
