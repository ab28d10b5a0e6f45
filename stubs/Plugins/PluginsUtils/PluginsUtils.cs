// Stand-in for the native plugins' utility bridge (device, build and push information read from the platform).
using System;
using UnityEngine;

public static class PluginsUtils
{
    static string userId;

    public static bool IsJailbroken
    {
        get { return false; }
    }

    public static string GetBundleIdentifier()
    {
        return Application.identifier;
    }

    public static string GetVersionString()
    {
        return Application.version;
    }

    /// <summary>The build number: the version's digits joined, e.g. "1.2.3" gives "123".</summary>
    public static string GetVersionCode()
    {
        string digits = string.Empty;
        foreach (char c in Application.version)
        {
            if (char.IsDigit(c))
            {
                digits += c;
            }
        }
        return digits.Length > 0 ? digits : "0";
    }

    public static bool IsDevelopmentBuild()
    {
        return Application.isEditor;
    }

    public static bool IsIos()
    {
        return Application.platform == RuntimePlatform.IPhonePlayer;
    }

    public static bool IsIos11orNewer()
    {
        return IsIos();
    }

    /// <summary>A per-install identifier, kept in PlayerPrefs like the native one survives restarts.</summary>
    public static string GetUserId()
    {
        if (string.IsNullOrEmpty(userId))
        {
            userId = PlayerPrefs.GetString("plugins_user_id", string.Empty);
            if (string.IsNullOrEmpty(userId))
            {
                userId = Guid.NewGuid().ToString("N");
                PlayerPrefs.SetString("plugins_user_id", userId);
                PlayerPrefs.Save();
            }
        }
        return userId;
    }

    /// <summary>The device locale, language and region, e.g. "en_US".</summary>
    public static string GetLocale()
    {
        return System.Globalization.CultureInfo.CurrentCulture.Name.Replace('-', '_');
    }

    public static float GetNativeRealtimeSinceStartup()
    {
        return Time.realtimeSinceStartup;
    }

    public static float GetNativeScreenHeight()
    {
        return Screen.height;
    }

    public static bool AreNotificationsEnabled()
    {
        return false;
    }

    public static string GetRemoteNotificationToken()
    {
        return string.Empty;
    }

    /// <summary>The app is never started from a push notification here.</summary>
    public static string GetOnStartFromNotificationType()
    {
        return string.Empty;
    }

    public static string GetOnStartFromNotificationMessageId()
    {
        return string.Empty;
    }
}
