// Stand-in for the social sign-in SDK (Mit_Facebook): a friend as the SDK lists it.
namespace Mit_Facebook
{
    public class FacebookUser
    {
        public string id;
        public string name;
        public string pictureUrl;

        public FacebookUser(string id, string name)
        {
            this.id = id;
            this.name = name;
        }
    }
}
