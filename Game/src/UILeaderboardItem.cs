/*
 * Displays one leaderboard row: rank badge, avatar, name, flag, level, rank title and winnings,
 * plus optional friend presence and challenge buttons. Setup must run first; it fills the row from
 * a leaderboard entry, picks either the double-line or the triple-line layout, and decides whether
 * the avatar still has to be fetched. RetrieveData then requests that avatar from the sprite
 * cache, and the two cache callbacks retry up to a fixed count. UpdateFriendStatus refreshes the
 * friend widgets later. Update polls once a second until a friend who could not be challenged
 * becomes available again.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILeaderboardItem : MonoBehaviour
{
    public Image bg2Image;

    public GameObject importantRankGo;
    public Text tfImportantRank;
    public Image importantRankImage;

    public GameObject mediumRankGo;
    public Text tfMediumRank;

    public GameObject normalRankGo;
    public Text tfNormalRank;

    public GameObject avatarGo;
    public Image avatarImage;
    public Text tfUserName;
    public Image userFlag;
    public Text tfExpStarsValue;
    public Text tfRankName;
    public Text tfTotalWinning;
    public Text tfOnlineStatus;
    public Text tfRecentlyOnlineStatus;
    public Text tfUserNameTripleLine;
    public Text tfExpStarsValueTripleLine;
    public Text tfRankNameTripleLine;
    public Text tfTotalWinningTripleLine;
    public Button bt;

    public GameObject onlineStatusGroup;
    public GameObject recentlyOnlineStatusGroup;
    public GameObject rankGroup;
    public GameObject rankBG;
    public GameObject rankImportantBG;
    public GameObject tripleLinesGroup;
    public GameObject doubleLinesGroup;
    public GameObject winningsRightGroup;

    public GameObject challengeBtnsGroup;
    public Button btChallenge;
    public Button btChallengeNotChallengeable;
    public Text tfChallenge;
    public Text tfChallengeNotChallengeable;
    public RectTransform contentRootRectTransform;
    public Sprite[] ranksSprites;
    public Sprite userBG;
    public Sprite defaultBG;

    [HideInInspector]
    public soccer.leaderboard_entry leaderboardEntry;

    private bool isPlayer;
    private string userId = string.Empty;
    private string facebookId = string.Empty;

    /// <summary>
    /// Set by Setup for non-player rows and cleared by RetrieveData, so each Setup leads to at most
    /// one fresh avatar request.
    /// </summary>
    private bool mustRequestAvatar;
    /// <summary>
    /// URL of the latest avatar request; the cache callbacks compare against it to drop replies to
    /// requests made before the row was set up again.
    /// </summary>
    private string avatarUrl;
    private soccer.friend_info friendInfo;

    /// <summary>
    /// Shared by every row and read only during Setup, so changing it affects rows set up
    /// afterwards.
    /// </summary>
    public static bool CLICKABLE = true;

    /// <summary>
    /// Holds -1 while idle; otherwise it holds the TimeManager.time of the last availability check,
    /// which drives the once-a-second polling in Update.
    /// </summary>
    private float updateCanInteractWithFriendTimer = -1;

    /// <summary>
    /// Captures the name label's starting left offset once, so the 50-unit shift for rows without a
    /// flag is always applied to this base and never builds up when the row is reused.
    /// </summary>
    private float userNameOffsetMinX;
    private bool initialized;

    int avatarFailReceivedAttempts = 0;
    /// <summary>
    /// With 7, the seventh failure in a row for the current URL ends the retries and leaves the
    /// default avatar in place.
    /// </summary>
    int avatarFailReceivedMaxAttempts = 7;
    string displayName;

    private void Init() {
        userNameOffsetMinX = tfUserName.GetComponent<RectTransform>().offsetMin.x;
        initialized = true;
    }

    public soccer.friend_info ItemFriendInfo() {
        return friendInfo;
    }

    /// <summary>
    /// Reapplies the friend widgets for a new status without touching the name, avatar or winnings;
    /// a null status also stops the availability polling. It reads leaderboardEntry.rank, so Setup
    /// must have run first.
    /// </summary>
    public void UpdateFriendStatus(soccer.friend_info statusInfo) {
        friendInfo = statusInfo;
        if (friendInfo == null)
        {
            updateCanInteractWithFriendTimer = -1f;
        }
        if (onlineStatusGroup != null)
        {
            onlineStatusGroup.SetActive(friendInfo != null && friendInfo.is_online);
        }

        if (recentlyOnlineStatusGroup != null)
        {
            recentlyOnlineStatusGroup.SetActive(friendInfo != null && PlayWithFriendsManager.Instance.WasFriendRecentlyOnline(friendInfo.user_id));
        }

        rankGroup.SetActive(leaderboardEntry.rank != 0);
        // Follows rankGroup's state in the hierarchy, so the background also stays hidden while
        // any parent of rankGroup is inactive.
        rankBG.SetActive(rankGroup.activeInHierarchy);
        tripleLinesGroup.SetActive(leaderboardEntry.rank != 0);
        doubleLinesGroup.SetActive(!tripleLinesGroup.activeSelf);
        winningsRightGroup.SetActive(false);

        challengeBtnsGroup.SetActive(friendInfo != null);

        if (tfOnlineStatus != null)
        {
            // Unlike Setup, which always writes the online text, this picks the online or offline
            // text from the friend's current flag.
            tfOnlineStatus.text = LocalizationManager.Instance.GetLocaleString(friendInfo != null && friendInfo.is_online ? "friend_online" : "friend_offline");
        }

        if (challengeBtnsGroup.activeSelf)
        {
            bool canInteract = false;

            // Exactly one of the two challenge buttons is shown; the not-challengeable one only
            // explains why on press.
            btChallenge.gameObject.SetActive(friendInfo.challengeable);
            btChallengeNotChallengeable.gameObject.SetActive(!friendInfo.challengeable);

            if (friendInfo.user_id != string.Empty)
            {
                canInteract = PlayWithFriendsManager.Instance.CanInteractWithFriend(friendInfo.user_id);
            }
            
            btChallenge.interactable = canInteract;
            tfChallenge.text = canInteract ? LocalizationManager.Instance.GetLocaleString("friends_challenge") : LocalizationManager.Instance.GetLocaleString("friends_button_sent");
            tfChallengeNotChallengeable.text = LocalizationManager.Instance.GetLocaleString("friends_challenge");

            // A friend who cannot be interacted with yet shows the sent label, and Update checks
            // back every second until the button can be re-enabled.
            if (!canInteract)
            {
                updateCanInteractWithFriendTimer = TimeManager.time;
            }
            // Clears the game-wide challenge target when it is this same friend and they are now
            // unavailable.
            if (!canInteract && GameManager.Instance.ChallengingFriendInfo != null && GameManager.Instance.ChallengingFriendInfo.user_id == friendInfo.user_id)
            {
                GameManager.Instance.ChallengingFriendInfo = null;
            }
        }
    }

    /// <summary>
    /// Rebuilds the whole row for a reused item. It first resets the friend state and timer so
    /// nothing carries over from the previous entry. setupAsFriend selects the friends-list layout:
    /// the first word of the name, rank-based triple lines and challenge buttons. Otherwise it uses
    /// the global layout: full name, double lines and winnings on the right.
    /// </summary>
    public void Setup(soccer.leaderboard_entry _leaderboardEntry, bool _isPlayer, bool setupAsFriend) {
        if (!initialized) {
            Init();
        }

        leaderboardEntry = _leaderboardEntry;

        friendInfo = null;
        updateCanInteractWithFriendTimer = -1f;
        rankImportantBG.SetActive(false);

        // Friends are looked up by user_id, or by facebook_id when the entry has no user_id; a
        // non-friend leaves friendInfo null, so no challenge buttons are shown.
        if (setupAsFriend)
        {
            if (leaderboardEntry.user_id != string.Empty)
            {
                if (PlayWithFriendsManager.Instance.IsFriend(leaderboardEntry.user_id))
                {
                    friendInfo = PlayWithFriendsManager.Instance.GetFriend(leaderboardEntry.user_id);
                }
            }
            else if (PlayWithFriendsManager.Instance.IsFriend(leaderboardEntry.facebook_id))
            {
                friendInfo = PlayWithFriendsManager.Instance.GetFriend(leaderboardEntry.facebook_id);
            }
        }

        // A friend known only by a Facebook id has no user to open, so the row's click button is
        // hidden; otherwise the button follows the static CLICKABLE flag.
        if (friendInfo != null && friendInfo.user_id == string.Empty)
        {
            bt.gameObject.SetActive(false);
        }
        else
        {
            if (CLICKABLE && !bt.gameObject.activeSelf)
            {
                bt.gameObject.SetActive(true);
            }
            else if (bt.gameObject.activeSelf && !CLICKABLE)
            {
                bt.gameObject.SetActive(false);
            }
        }

        isPlayer = _isPlayer;

        bg2Image.sprite = isPlayer ? userBG : defaultBG;
        bg2Image.color = Color.white;

        if (!setupAsFriend)
        {
            if (onlineStatusGroup != null)
            {
                onlineStatusGroup.SetActive(false);
            }

            if (recentlyOnlineStatusGroup != null)
            {
                recentlyOnlineStatusGroup.SetActive(false);
            }

            rankGroup.SetActive(leaderboardEntry.rank != 0);
            rankBG.SetActive(true);
            rankImportantBG.SetActive(false);
            tripleLinesGroup.SetActive(false);
            doubleLinesGroup.SetActive(true);
            winningsRightGroup.SetActive(true);

            challengeBtnsGroup.SetActive(false);
            if (!string.IsNullOrEmpty(leaderboardEntry.display_name))
            {
                displayName = leaderboardEntry.display_name;
            }
            else
            {
                displayName = string.Empty;
            }
        }
        else
        {
            // In friend mode a ranked row uses the triple-line layout; an unranked row falls back
            // to double lines with no winnings.
            rankGroup.SetActive(leaderboardEntry.rank != 0);
            rankBG.SetActive(leaderboardEntry.rank != 0);
            tripleLinesGroup.SetActive(leaderboardEntry.rank != 0);
            doubleLinesGroup.SetActive(!tripleLinesGroup.activeSelf);
            winningsRightGroup.SetActive(false);

            challengeBtnsGroup.SetActive(friendInfo != null);
            if (tfOnlineStatus != null)
            {
                tfOnlineStatus.text = LocalizationManager.Instance.GetLocaleString("friend_online");
            }

            if (tfRecentlyOnlineStatus != null)
            {
                tfRecentlyOnlineStatus.text = LocalizationManager.Instance.GetLocaleString("friend_recently_online");
            }

            if (challengeBtnsGroup.activeSelf)
            {
                bool canInteract = false;

                if (onlineStatusGroup != null)
                {
                    onlineStatusGroup.SetActive(friendInfo.is_online);
                }

                if (recentlyOnlineStatusGroup != null)
                {
                    recentlyOnlineStatusGroup.SetActive(PlayWithFriendsManager.Instance.WasFriendRecentlyOnline(friendInfo.user_id));
                }

                btChallenge.gameObject.SetActive(friendInfo.challengeable);
                btChallengeNotChallengeable.gameObject.SetActive(!friendInfo.challengeable);

                if (friendInfo.user_id != string.Empty)
                {
                    canInteract = PlayWithFriendsManager.Instance.CanInteractWithFriend(friendInfo.user_id);
                }
                
                btChallenge.interactable = canInteract;
                tfChallenge.text = canInteract ? LocalizationManager.Instance.GetLocaleString("friends_challenge") : LocalizationManager.Instance.GetLocaleString("friends_button_sent");
                tfChallengeNotChallengeable.text = LocalizationManager.Instance.GetLocaleString("friends_challenge");

                if (!canInteract)
                {
                    updateCanInteractWithFriendTimer = TimeManager.time;
                }
                if (!canInteract && GameManager.Instance.ChallengingFriendInfo != null && GameManager.Instance.ChallengingFriendInfo.user_id == friendInfo.user_id)
                {
                    GameManager.Instance.ChallengingFriendInfo = null;
                }
            }
            if (!string.IsNullOrEmpty(leaderboardEntry.display_name))
            {
                // Only the first space-separated word is kept; for "Ana Maria Lopez" the row shows
                // "Ana".
                displayName = leaderboardEntry.display_name.Split(' ')[0];
            }
            else
            {
                displayName = string.Empty;
            }
        }

        // The badge is filled only when the rank group is visible, which happens only when the
        // rank is not zero.
        if (rankGroup.activeSelf)
        {
            SetRank((int)leaderboardEntry.rank);
        }

        // Guest names keep their prefix-based form; other names are cut down using the configured
        // character limit.
        if (!displayName.StartsWith(ServerConnection.Instance.guestPrefix))
        {
            string lettersCount = ConfigurationManager.Instance.GetUsernameLimitCharacters();
            displayName = GameUtils.GetSubstringBeforeLastOcurrenceOf(displayName, lettersCount);
        }

        // The player's own row never fetches an avatar: it shows the already received player
        // avatar or the default. Every other row starts on the default avatar and waits for
        // RetrieveData.
        if (isPlayer == true) {
            mustRequestAvatar = false;
            if (PlayerData.Instance.avatarReceived)
            {
                avatarImage.sprite = PlayerData.Instance.userData.avatar;
            }
            else
            {
                avatarImage.sprite = Manager<UIData>.Get().DefaultAvatarSprite;
            }
        }
        else {
            avatarImage.sprite = Manager<UIData>.Get().DefaultAvatarSprite;
            mustRequestAvatar = true;
        }

        userId = leaderboardEntry.user_id;
        facebookId = leaderboardEntry.facebook_id;
        // The player's own level comes from local player data; other users' levels pass through
        // LevelPerceptionManager, and the rank title is derived from the level.
        string level = isPlayer ? PlayerData.Instance.userData.level.ToString() : Manager<LevelPerceptionManager>.Get().GetVisiblePlayerLevel(leaderboardEntry.user_id, leaderboardEntry.level).ToString();
        string rank = isPlayer ? ConfigurationManager.Instance.GetUserRank(PlayerData.Instance.userData.level) : ConfigurationManager.Instance.GetUserRank(leaderboardEntry.level);

        // Values up to 9999998 are printed whole with group separators; 9999999 and above use the
        // shortened format with two decimals.
        string winnings = leaderboardEntry.winnings < 9999999 ? DALTETEC.Core.StringUtils.FormatGroupSeparator(leaderboardEntry.winnings)
                                                              : DALTETEC.Core.StringUtils.FormatGroupSeparatorMK(leaderboardEntry.winnings, "F2");

        // From 10000000 up, any commas in the shortened text become dots. The value 9999999 alone
        // gets the shortened format without this replacement.
        if (leaderboardEntry.winnings >= 10000000)
        {
            winnings = winnings.Replace(',', '.');
        }

        // Only the double-line layout has a flag and a movable name label; when there is no
        // country code the label moves 50 units left into the flag's space.
        if (doubleLinesGroup.activeSelf) {
            RectTransform rect = tfUserName.GetComponent<RectTransform>();
            if (!string.IsNullOrEmpty(leaderboardEntry.country_code))
            {
                rect.offsetMin = new Vector2(userNameOffsetMinX, rect.offsetMin.y);
                SetupFlagImage(Manager<UIData>.Get().GetCountryFlagSprite(leaderboardEntry.country_code));
            }
            else
            {
                userFlag.gameObject.SetActive(false);
                rect.offsetMin = new Vector2(userNameOffsetMinX - 50f, rect.offsetMin.y);
            }
            tfUserName.text = displayName;
            // The local player's name is white and all others are green (65, 221, 115).
            tfUserName.color = (isPlayer == true) ? Color.white : new Color(65f / 255f, 221f / 255f, 115f / 255f, 1f);
            tfExpStarsValue.text = level;
            tfRankName.text = rank;
            tfTotalWinning.text = winnings;
        }
        else if (tripleLinesGroup.activeSelf) {
            tfUserNameTripleLine.text = displayName;
            tfUserNameTripleLine.color = (isPlayer == true) ? Color.white : new Color(65f / 255f, 221f / 255f, 115f / 255f, 1f);
            tfExpStarsValueTripleLine.text = level;
            tfRankNameTripleLine.text = rank;
            tfTotalWinningTripleLine.text = winnings;
        }
    }

    /// <summary>
    /// Ranks 1 to 3 show a sprite badge taken from ranksSprites[rank - 1] (rank 2 uses index 1).
    /// Ranks 4 to 100 show the number in the medium badge. Higher ranks show the number in the
    /// normal badge, and the avatar there is scaled to 1.1 instead of 1.15.
    /// </summary>
    public void SetRank(int rank) {
        avatarGo.transform.localScale = Vector3.one * 1.15f;
        if (rank <= 3) {
            importantRankGo.SetActive(true);
            rankImportantBG.SetActive(true);
            normalRankGo.SetActive(false);
            mediumRankGo.SetActive(false);
            importantRankImage.sprite = ranksSprites[rank - 1];
        }
        else if (rank <= 100) {
            importantRankGo.SetActive(false);
            rankImportantBG.SetActive(false);
            normalRankGo.SetActive(false);
            mediumRankGo.SetActive(true);
            tfMediumRank.text = rank.ToString();
        }
        else {
            avatarGo.transform.localScale = Vector3.one * 1.1f;
            rankImportantBG.SetActive(false);
            importantRankGo.SetActive(false);
            mediumRankGo.SetActive(false);
            normalRankGo.SetActive(true);
            // This branch only runs for ranks above 100, so the condition is false and rank 250 is
            // shown as "250".
            tfNormalRank.text = (rank <= 100 ? "#" : string.Empty) + rank;
        }
    }

    /// <summary>
    /// Hides the important and normal rank badges only.
    /// </summary>
    public void HideRank() {
        importantRankGo.SetActive(false);
        normalRankGo.SetActive(false);
    }

    public void HideWinningsGroup() {
        if(winningsRightGroup != null)
        {
            winningsRightGroup.SetActive(false);
        }
    }

    /// <summary>
    /// Does nothing unless Setup marked the avatar as needed. A user id gives the server avatar
    /// URL, or the default avatar URL kept in the permanent cache category when the name has the
    /// guest prefix. Without a user id the Facebook Graph picture at 128 is used. A cache miss
    /// shows the default sprite until a callback arrives.
    /// </summary>
    public void RetrieveData() {
        if (mustRequestAvatar == false) {
            return;
        }
        // A new request starts a fresh retry count.
        avatarFailReceivedAttempts = 0;
        string spriteCacheCategory = SpriteCacheManager.TEMPORARY_CATEGORY;

        if (leaderboardEntry.user_id != string.Empty)
        {
            avatarUrl = ServerConnection.Instance.GetAvatarUrl(leaderboardEntry.user_id, ServerConnection.AvatarUrlSizeTier.Small);
            if (displayName.StartsWith(ServerConnection.Instance.guestPrefix))
            {
                avatarUrl = ServerConnection.Instance.GetDefaultAvatarUrl();
                spriteCacheCategory = SpriteCacheManager.PERMANENT_CATEGORY;
            }
        }
        else
        {
            avatarUrl = Mit_Facebook.Utils.FacebookUtil.GetGraphApiPictureUrl(leaderboardEntry.facebook_id, 128);
        }
        
        Sprite userSprite = SpriteCacheManager.Instance.GetSpriteFromCache(avatarUrl, spriteCacheCategory, OnAvatarReceived, OnAvatarFailedReceived);
        if (userSprite == null) {
            avatarImage.sprite = Manager<UIData>.Get().DefaultAvatarSprite;
        }

        mustRequestAvatar = false;
    }

    public void SetAvatar(Sprite sprite) {
        avatarImage.sprite = sprite;
    }

    void OnPlayerAvatarReceived() {
        if (isPlayer) {
            avatarImage.sprite = PlayerData.Instance.userData.avatar;
        }
    }

    private void SetupFlagImage(Sprite sprite) {
        userFlag.gameObject.SetActive(true);
        userFlag.sprite = sprite;
    }

    /// <summary>
    /// Ignored for the player row and for replies to any URL other than the latest request, so a
    /// late reply from a previous entry cannot overwrite the avatar of a reused row.
    /// </summary>
    void OnAvatarReceived(Sprite avatarSprite, string requestedUrl) {
        if (isPlayer) {
            return;
        }

        if (avatarUrl != requestedUrl) {
            return;
        }
        avatarFailReceivedAttempts = 0;
        avatarImage.sprite = avatarSprite;
    }

    /// <summary>
    /// Uses the same filtering as OnAvatarReceived, then counts the failure. Below the limit it
    /// rebuilds the same URL choice as RetrieveData and asks the cache again, passing itself as the
    /// failure callback, so retries chain until a success or the seventh failure.
    /// </summary>
    void OnAvatarFailedReceived(string requestedUrl) {
        if (isPlayer) {
            return;
        }

        if (avatarUrl != requestedUrl) {
            return;
        }

        avatarFailReceivedAttempts++;
        if (avatarFailReceivedAttempts >= avatarFailReceivedMaxAttempts) {
            avatarImage.sprite = Manager<UIData>.Get().DefaultAvatarSprite;
            return;
        }
        string spriteCacheCategory = SpriteCacheManager.TEMPORARY_CATEGORY;

        if (leaderboardEntry.user_id != string.Empty)
        {
            avatarUrl = ServerConnection.Instance.GetAvatarUrl(leaderboardEntry.user_id, ServerConnection.AvatarUrlSizeTier.Small);
            if (displayName.StartsWith(ServerConnection.Instance.guestPrefix))
            {
                avatarUrl = ServerConnection.Instance.GetDefaultAvatarUrl();
                spriteCacheCategory = SpriteCacheManager.PERMANENT_CATEGORY;
            }
        }
        else
        {
            avatarUrl = Mit_Facebook.Utils.FacebookUtil.GetGraphApiPictureUrl(leaderboardEntry.facebook_id, 128);
        }
        Sprite userSprite = SpriteCacheManager.Instance.GetSpriteFromCache(avatarUrl, spriteCacheCategory, OnAvatarReceived, OnAvatarFailedReceived);
        if (userSprite == null) {
            avatarImage.sprite = Manager<UIData>.Get().DefaultAvatarSprite;
        }
    }

    /// <summary>
    /// Plays the click sound and opens the user info panel only when a network request can be sent.
    /// </summary>
    public void Signal_OnClickRelease() {
        if (Application.internetReachability == NetworkReachability.NotReachable || !ServerConnection.Instance.CanSendRequest())
        {
            GameManager.Instance.OnNetworkNotReachable();
            return;
        }
        GameAudioManager.Instance.PlaySound("click");
        
        UIRoot.Instance.ShowUserInfoPanel(leaderboardEntry.user_id);
    }

    /// <summary>
    /// The not-challengeable message is shown before the network check, so it appears even offline.
    /// A valid challenge stores this friend as the game-wide target, sets the tiers page to return
    /// to the leaderboard popup, moves to that page and closes the current popup.
    /// </summary>
    public void Signal_OnChallengeRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        if (!friendInfo.challengeable)
        {
            UIRoot.Instance.ShowFeedbackMessage(LocalizationManager.Instance.GetLocaleString("friend_not_challengeable_title"), LocalizationManager.Instance.GetLocaleString("friend_not_challengeable_descr"));
            return;
        }
        if (Application.internetReachability == NetworkReachability.NotReachable || !ServerConnection.Instance.CanSendRequest())
        {
            GameManager.Instance.OnNetworkNotReachable();
            return;
        }

        GameManager.Instance.ChallengingFromOnlineNotif = false;
        GameManager.Instance.ChallengingFriendInfo = friendInfo;
        UIChallengeTiersPage.backTo = "LeaderboardPopup";
        GameManager.Instance.OnChangingToPage("ChallengeTiersPage", false);
        UIManager.Instance.GoToPage("ChallengeTiersPage");
        Manager<UIManager>.Get().PopPopup();
    }

    /// <summary>
    /// Opens the friend's profile when there is one; otherwise it opens the user id stored by the
    /// last Setup.
    /// </summary>
    public void Signal_OnFriendRelease()
    {
        if (friendInfo != null && friendInfo.user_id != null)
        {
            UIRoot.Instance.ShowUserInfoPanel(friendInfo.user_id);
        }
        else
        {
            UIRoot.Instance.ShowUserInfoPanel(userId);
        }
    }

    /// <summary>
    /// While the timer is running, this checks at most once per second whether the friend can be
    /// interacted with again. The first positive check re-enables the challenge button, restores
    /// its label and stops the timer.
    /// </summary>
    private void Update()
    {
        if (updateCanInteractWithFriendTimer > 0f && TimeManager.time - updateCanInteractWithFriendTimer > 1f)
        {
            updateCanInteractWithFriendTimer = TimeManager.time;
            bool canInteract = PlayWithFriendsManager.Instance.CanInteractWithFriend(friendInfo.user_id);
            if (canInteract)
            {
                btChallenge.interactable = true;
                tfChallenge.text = LocalizationManager.Instance.GetLocaleString("friends_challenge");
                updateCanInteractWithFriendTimer = -1f;
            }
        }
    }
}
