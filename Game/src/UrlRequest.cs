/*
 * Bundles a URL with a callback that receives a Texture2D and a string, and a failure callback
 * that receives a string. The constructor only stores them.
 */
using System;
using UnityEngine;

public class UrlRequest
{
    public string url;
    public Action<Texture2D, string> callback;
    public Action<string> failedCallback;

    public UrlRequest(string url, Action<Texture2D, string> callback, Action<string> failedCallback)
    {
        this.url = url;
        this.callback = callback;
        this.failedCallback = failedCallback;
    }
}
