/*
 * Shows one GiftToken as a row with a name, an amount and a description. Accepting disables the
 * button and hands the token to GiftingManager. Inside a UIPlayWithFriendsInboxSection, the
 * section runs the accepted and exit animations. Without one, the row plays its own Exit state.
 * exitTimer counts down unscaled time, and when it runs out the section is told or the row hides
 * itself. OnFacebookRequestFailure stops the countdown and enables the button again.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A row of the gifts inbox: a gift, a request or a suggestion from a friend. Accepting starts
/// the coins animation and the row's exit; a failed Facebook request brings the button back.
/// </summary>
public class UIGiftRequestItem : MonoBehaviour
{
    public Text tfName;

    public Text tfAmount;

    public Text tfDescr;

    public Button btAccept;

    public float exitTime = 0.3f;

    /// <summary>
    /// -1 means no exit is running. Otherwise it holds the seconds left before the row reports that
    /// it has ended.
    /// </summary>
    private float exitTimer = -1f;

    public GiftToken Token { get; private set; }

    public bool Exiting
    {
        get { return exitTimer >= 0f; }
    }

    public void Setup(GiftToken token)
    {
        Token = token;
        // Reusing a row for a new token cancels any exit still in progress.
        exitTimer = -1f;
        if (tfName != null)
        {
            tfName.text = token.displayName;
        }
        if (tfAmount != null)
        {
            tfAmount.text = token.amount.ToString();
        }
        if (tfDescr != null)
        {
            // A request and a suggestion each have their own text key, and every other gift type
            // uses the gift key.
            string id = token.giftType == GiftToken.GiftType.GIFT_TYPE_REQUEST ? "gifting_request_descr" : (token.giftType == GiftToken.GiftType.GIFT_TYPE_SUGGESTION ? "gifting_suggestion_descr" : "gifting_gift_descr");
            tfDescr.text = LocalizationManager.Instance.GetLocaleString(id);
        }
        if (btAccept != null)
        {
            btAccept.interactable = true;
        }
    }

    public void Signal_OnAcceptRelease()
    {
        // Ignores presses with no token and repeat presses during the exit, so a token is accepted
        // at most once per exit.
        if (Token == null || Exiting)
        {
            return;
        }
        if (btAccept != null)
        {
            // The button is disabled before Accept, so a second press cannot get through while the
            // request is pending.
            btAccept.interactable = false;
        }
        GameAudioManager.Instance.PlaySound("click");
        GiftingManager.Instance.Accept(Token);
        UIPlayWithFriendsInboxSection section = GetComponentInParent<UIPlayWithFriendsInboxSection>();
        if (section != null)
        {
            section.StartGiftAcceptedAnim(this);
            section.StartGiftRequestExitAnim(this);
        }
        else
        {
            StartExitAnim();
        }
    }

    public void StartExitAnim()
    {
        // The timer, not the Animator, decides when the exit ends. The Exit state is played from
        // its start only if an Animator is present.
        exitTimer = exitTime;
        Animator anim = GetComponent<Animator>();
        if (anim != null)
        {
            anim.Play("Exit", 0, 0f);
        }
    }

    public void OnFacebookRequestFailure()
    {
        exitTimer = -1f;
        if (btAccept != null)
        {
            btAccept.interactable = true;
        }
    }

    private void Update()
    {
        if (exitTimer < 0f)
        {
            return;
        }
        // The timer drops below zero in only one frame. After that, the check at the top returns,
        // so the end is reported once.
        exitTimer -= Time.unscaledDeltaTime;
        if (exitTimer < 0f)
        {
            UIPlayWithFriendsInboxSection section = GetComponentInParent<UIPlayWithFriendsInboxSection>();
            if (section != null)
            {
                section.OnGiftRequestItemAnimEnded(this);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
