// Stand-in for the native WhatsApp sharing plugin: the app is never installed; an open request is recorded.
using System.Collections.Generic;
using UnityEngine;

public static class WhatsappUtils
{
    public static readonly List<string> SharedTexts = new List<string>();

    public static bool IsAppInstalled
    {
        get { return false; }
    }

    public static void OpenApp(string text)
    {
        SharedTexts.Add(text);
        Debug.Log("[Whatsapp] open: " + text);
    }
}
