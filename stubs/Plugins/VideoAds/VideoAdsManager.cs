// Stand-in for the video ads SDK: it has a video whenever the game has switched ads on (as the server's status
// says) and plays it to its end when asked; nothing is shown. Each video played is counted and logged.
using System;
using UnityEngine;

namespace Mit_VideoAds
{
    public static class VideoAdsManager
    {
        public static bool Enabled;

        public static int VideosPlayed;

        public static bool IsVideoAvailable
        {
            get { return Enabled; }
        }

        /// <summary>Plays a video for the placement and calls back with whether it was watched to its end (false
        /// when there is none).</summary>
        public static void ShowVideo(string placement, Action<bool> onFinished)
        {
            if (!IsVideoAvailable)
            {
                Debug.Log("[VideoAds] no video for " + placement);
                onFinished(false);
                return;
            }
            VideosPlayed++;
            Debug.Log("[VideoAds] video for " + placement + " played to its end");
            onFinished(true);
        }
    }
}
