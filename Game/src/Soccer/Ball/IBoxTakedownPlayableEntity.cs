using UnityEngine;

namespace Soccer.Ball
{
    // What a box of the Box Takedown minigame can be knocked down by.
    public interface IBoxTakedownPlayableEntity
    {
        void OnBoxHit(Collision collision, MinigameBox box, bool isFirstHit);
    }
}
