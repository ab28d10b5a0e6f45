using Mit_Facebook;

/// <summary>
/// A friend in a friends list: a game friend (friend_info) or a Facebook friend to invite.
/// </summary>
public class UIFriendData
{
    public soccer.friend_info friendInfo;

    public FacebookUser facebookUser;
}
