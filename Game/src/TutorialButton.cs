using UnityEngine;
using Soccer;

[RequireComponent(typeof(UnityEngine.UI.Button))]
public class TutorialButton : TutorialItem {

    UnityEngine.UI.Button myButton;

    //we need to store the original action of the button
    //because we cannot remove applications not coded by name
    UnityEngine.UI.Button.ButtonClickedEvent clickFoward;

    // Use this for initialization
	public void Awake () {
        base.Awake();

        myButton = GetComponent<UnityEngine.UI.Button>();
        // The inspector-set click event is kept and a fresh one replaces it, so every click goes
        // through OnClick first.
        clickFoward = myButton.onClick; //save the user action

        myButton.onClick = new UnityEngine.UI.Button.ButtonClickedEvent(); //overwrite event with out new code
        myButton.onClick.AddListener(new UnityEngine.Events.UnityAction(OnClick));
	}

    void OnDestory()
    {
        base.OnDestroy();
    }

    void OnClick()
    {
        // Locked feedback plays only when online; offline locked clicks do nothing.
        if (!usable && lockGfxActive || (!IsConnected && lockedOffline))
        {
            if (myAnimator != null && IsConnected)
                myAnimator.Play("locked_feedback");
        }
        else if (usable || (!IsConnected && forcedActiveOffline))
        {
            clickFoward.Invoke();
        }
    }
}
