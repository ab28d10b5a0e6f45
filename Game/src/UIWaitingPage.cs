using UnityEngine;

/// <summary>
/// UIPage for UIWaitingPanel.
/// To create a new UIPage please read the instructions at UIPage.
/// </summary>
public class UIWaitingPage : MonoBehaviour
{

    public GameObject loadingIcon;

    /// <summary>
    /// Showing the waiting page puts the connection into the Offgame client state.
    /// </summary>
    private void Signal_OnShow(UIPage page)
    {
        ServerConnection.Instance.CurrentState = ClientState.Offgame;
    }

    private void Signal_OnHide(UIPage page)
    {
    }

    void Update()
    {
        if (loadingIcon.activeInHierarchy)
        {
            // Uses the shared UIRoot angle, at one turn every 2.4 seconds.
            UIRoot.loadingRotZ += (TimeManager.Instance.MasterSource.DeltaTime * (360 / 2.4f)) % 360;
            loadingIcon.transform.eulerAngles = new Vector3(0, 0, -UIRoot.loadingRotZ);
        }
    }
}
