using UnityEngine;
using Soccer;
using Soccer.Player;

public class NativePlayerInputsTest : MonoBehaviour
{

    // Reference to the PlayerInputs.
    public PlayerInputs playerInputs;

    Vector2 prevTouchPos;
    int lastTouchId = -1;

    /// <summary>
    /// Starts a shot only when no countdown or front popup blocks play, the touch is off UI, and
    /// PlayerInputs accepts it.
    /// </summary>
    public void StartTouch(float x, float y)
    {
        Vector2 touchPos = new Vector2(x, y);

        if (UIRoot.Instance != null)
        {
            if (UIRoot.Instance.IngamePage.IsCountdownActive() || UIManager.Instance.FrontPopup != null)
            {
                //is not possible play (countdow or player/squad usage or popup on top of ingame
                lastTouchId = -1;
                return;
            }
        }

        if (!GameUtils.IsPointerOverUIObject(touchPos) && playerInputs.startTouch(touchPos))
        {
            // Zero just marks an active touch so EndTouch knows to forward the release.
            lastTouchId = 0; // first touch always has fingerId 0 but we use -1 as invalid, this is not a problem
            prevTouchPos = touchPos;
            GameplayManager manager = Manager<GameplayManager>.Get();
            manager.OnStartTouch();
        }
    }

    public void EndTouch(float x, float y)
    {
        Vector2 touchPos = new Vector2(x, y);

        // Releases without a started touch are ignored; the touch is cleared after one release.
        if (lastTouchId != -1)
        {
            playerInputs.endTouch(touchPos);
            lastTouchId = -1;
        }
    }
}
