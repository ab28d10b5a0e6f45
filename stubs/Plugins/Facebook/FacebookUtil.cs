// Stand-in for the social sign-in SDK's helpers (Mit_Facebook.Utils).
namespace Mit_Facebook.Utils
{
    public static class FacebookUtil
    {
        public static string GetGraphApiPictureUrl(string facebookId, int size)
        {
            return "https://graph.facebook.com/" + facebookId + "/picture?width=" + size + "&height=" + size;
        }
    }
}
