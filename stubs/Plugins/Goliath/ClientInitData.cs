// Stand-in for the analytics SDK (Mit_Goliath_Native): the client-init event's data.
namespace Mit_Goliath_Native
{
    public class ClientInitData
    {
        public bool deviceIsJailbroken;
        public bool pushNotificationsAreEnabled;
        public string pushNotificationsToken = string.Empty;
        public string facebookUserId = string.Empty;
        public string facebookTokenForBusiness = string.Empty;
        public string dateOfBirth = string.Empty;
        public string gender = string.Empty;
        public string email = string.Empty;
    }
}
