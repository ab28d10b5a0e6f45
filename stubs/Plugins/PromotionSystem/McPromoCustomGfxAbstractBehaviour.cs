// Stand-in for the promotion system SDK (Mit_PromotionSystem.FoundationData): a promotion graphic the game
// sets up itself when it is first shown.
using UnityEngine;

namespace Mit_PromotionSystem.FoundationData
{
    public abstract class McPromoCustomGfxAbstractBehaviour : MonoBehaviour
    {
        protected virtual void Start()
        {
            SetupCustomGfx();
        }

        public abstract void SetupCustomGfx();
    }
}
