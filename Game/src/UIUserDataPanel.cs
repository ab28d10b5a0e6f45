/*
 * Shows another user's profile in a popup and handles its opening and closing. OnShow resets the
 * header and content views, asks the server for that user's data and starts a coroutine that waits
 * each frame until OnDataReceived stores a matching reply or 10 seconds pass; only then does it
 * fill both views. OnShowForBot skips the server and fills the views at once from bot data it is
 * given or generates, and returns that data. Closing goes through Signal_OnCloseRelease and
 * ClosePopupInternal, which set exiting. Update then waits for the animator's exit state before
 * tearing the panel down.
 */
using UnityEngine;
using System.Collections;
using DALTETEC.Math;

public class UIUserDataPanel : MonoBehaviour
{
    /// <summary>
    /// Full-path hash of the exit state; Update compares layer 0's current state hash against it to
    /// know when the closing animation has been reached.
    /// </summary>
    private static int pageExitId = Animator.StringToHash("Base Layer.PopupExit");

    [Header("SubComponents")]
    public UIUserDataContent userDataContent;
    public UIUserDataHeader userDataHeader;
    
    [Header("Panel")]
    public Animator anim;

    /// <summary>
    /// Handle of the running request, or null. Both show methods stop any earlier request before
    /// going on, so only one request is ever awaited.
    /// </summary>
    private Coroutine requestDataCoroutine;
    /// <summary>
    /// Once true, further close calls return early and Update starts watching for the exit state;
    /// both show methods reset it to false.
    /// </summary>
    private bool exiting;
    private string userId;
    private soccer.user_data userData;
    /// <summary>
    /// Loop condition of RequestDataCoroutine, set either by OnDataReceived or by the timeout.
    /// </summary>
    private bool dataReceived;
    private float requestTime = -1;

    void StopRequestDataCoroutine()
    {
        if (requestDataCoroutine != null)
        {
            StopCoroutine(requestDataCoroutine);
            requestDataCoroutine = null;
        }
    }

    /// <summary>
    /// Waits one frame at a time until data arrives or the timeout passes. On timeout the views
    /// keep the empty state OnShow gave them. Example: a request sent at 100.0 s of real time fails
    /// at the first frame check after 110.0 s.
    /// </summary>
    IEnumerator RequestDataCoroutine()
    {
        bool failed = false;
        dataReceived = false;
        requestTime = Time.realtimeSinceStartup;
        ServerConnection.Instance.GetOpponentInfo(userId);

        while(!dataReceived)
        {
            yield return new WaitForEndOfFrame();

            // Real time since startup, so the 10 second limit keeps running even if game time is
            // paused or scaled.
            if ((Time.realtimeSinceStartup - requestTime) > 10f)
            {
                // Ends the loop; failed keeps userData, which can still be null, away from the
                // views.
                dataReceived = true;
                failed = true;
            }
        }

        if (!failed)
        {
            if (userDataContent != null)
            {
                userDataContent.FillData(userData);
            }

            if (userDataHeader != null)
            {
                userDataHeader.FillData(userData);
            }
        }

        requestDataCoroutine = null;
    }

    public void OnShow(string _userId)
    {
        Manager<StateManagement.AppStateManager>.Get().ChangeMinorState("UserProfilePopup");

        if (GameManager.isInCareerMode)
        {
            Manager<Career3DManager>.Get().quantizedDragMovementHandler.SetUserInteractable(false);
            UICareer3DPage.canTap = false;
        }

        GameAudioManager.Instance.PlaySound("menu_panel", false);
        userData = null;
        userId = _userId;

        if( userDataContent != null)
        {
            userDataContent.ResetData();
        }

        if (userDataHeader != null)
        {
            userDataHeader.ResetData();
        }

        // Stops a request for an earlier user before starting the new one.
        StopRequestDataCoroutine();
        requestDataCoroutine = StartCoroutine(RequestDataCoroutine());

        UIRewardPage page = null;

        if (UIManager.Instance.ActivePage != null)
        {
            if ((page = UIManager.Instance.ActivePage.GetComponent<UIRewardPage>()) != null)
            {
                page.OnPopupOpened();
            }
        }

        GameAudioManager.Instance.PlaySound("menu_panel", false);
        anim.Play("PopupStart");
        anim.SetBool("entering", true);
        exiting = false;
    }

    /// <summary>
    /// Fills the views synchronously and does no server request. Stopping the coroutine means a
    /// later OnDataReceived only stores data and no longer fills the views.
    /// </summary>
    public soccer.user_data OnShowForBot(soccer.BotRequiredInformations botInfo, GameManager.GameplayTypes gameplayType, ServerConnection.EndGameStatus endGameStatus, TierData tier, soccer.user_data botUserData)
    {
        Manager<StateManagement.AppStateManager>.Get().ChangeMinorState("UserProfilePopup");

        if (GameManager.isInCareerMode)
        {
            Manager<Career3DManager>.Get().quantizedDragMovementHandler.SetUserInteractable(false);
            UICareer3DPage.canTap = false;
        }

        GameAudioManager.Instance.PlaySound("menu_panel", false);
        StopRequestDataCoroutine();

        // With no bot data passed in, a profile is generated and returned. A caller that passes
        // the returned value back on the next call sees the same profile.
        if (botUserData == null)
        {
            userData = soccer.BotProfileCreator.GenerateFakeUserData(botInfo, gameplayType, endGameStatus, tier);
            botUserData = userData;
        }
        else
        {
            userData = botUserData;
        }

        if( userDataContent != null)
        {
            userDataContent.ResetData();
            userDataContent.FillData(userData);
        }

        if (userDataHeader != null)
        {
            userDataHeader.ResetData();
            userDataHeader.FillData(userData);
        }

        UIRewardPage page = null;

        if (UIManager.Instance.ActivePage != null)
        {
            if ((page = UIManager.Instance.ActivePage.GetComponent<UIRewardPage>()) != null)
            {
                page.OnPopupOpened();
            }
        }

        GameAudioManager.Instance.PlaySound("menu_panel", false);
        anim.Play("PopupStart");
        anim.SetBool("entering", true);
        exiting = false;

        return userData;
    }

    /// <summary>
    /// Replies whose user_id differs from the requested userId are dropped, for example a late
    /// reply for a user shown earlier. The coroutine, not this method, fills the views.
    /// </summary>
    public void OnDataReceived(soccer.user_data _userData, string equippedBallId)
    {
        if (!_userData.user_id.Equals(userId))
        {
            return;
        }

        userData = _userData;
        dataReceived = true;
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease(false);
    }

    /// <summary>
    /// force skips the click sound and makes the close immediate.
    /// </summary>
    public void Signal_OnCloseRelease(bool force = false)
    {
        if (exiting)
        {
            return;
        }

        if (!force)
        {
            GameAudioManager.Instance.PlaySound("click", false);
        }

        // While the header's image zoom is open, a close only closes the zoom and the popup stays.
        if (userDataHeader.ZoomedImageOpen)
        {
            // close image zoom
            userDataHeader.Signal_OnZoomObjectClosed();
        }
        else
        {
            ClosePopupInternal(force);
        }
    }

    /// <summary>
    /// A forced close hides the panel and clears the views at once, even when exiting is already
    /// set. Otherwise the panel stays until Update sees the exit animation.
    /// </summary>
    private void ClosePopupInternal(bool force = false)
    {
        if (force)
        {
            StopRequestDataCoroutine();
            gameObject.SetActive(false);
            userDataHeader.OnHide();
            userDataContent.ResetData();

            if (GameManager.isInCareerMode)
            {
                Manager<Career3DManager>.Get().quantizedDragMovementHandler.SetUserInteractable(true);
            }
        }

        if (exiting)
        {
            return;
        }

        if (!force)
        {
            GameAudioManager.Instance.PlaySound("menu_panel", false);
        }

        // Steps the app state back, undoing the minor state set when the popup was shown.
        Manager<StateManagement.AppStateManager>.Get().Back(false, false, false);

        UIRewardPage page = null;

        if (UIManager.Instance.ActivePage != null)
        {
            if ((page = UIManager.Instance.ActivePage.GetComponent<UIRewardPage>()) != null)
            {
                page.OnPopupClosed();
            }
        }

        UICareer3DPage.canTap = true;
        exiting = true;
        anim.SetBool("entering", false);
    }

    /// <summary>
    /// Once the exit state is reached, this restores career drag input, stops any request, clears
    /// the views and asks UIRoot to remove the panel.
    /// </summary>
    void Update()
    {
        if (exiting)
        {
            if (anim.GetCurrentAnimatorStateInfo(0).fullPathHash == pageExitId)
            {
                if (GameManager.isInCareerMode)
                {
                    Manager<Career3DManager>.Get().quantizedDragMovementHandler.SetUserInteractable(true);
                }

                StopRequestDataCoroutine();
                userDataHeader.OnHide();
                userDataContent.ResetData();
                UIRoot.Instance.RemoveUserInfoPanel(false);
            }
        }
    }
}
