using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Receives the messages the native side sends to the game ("name|argument") and hands each to the
/// handler registered under its name.
/// </summary>
public class NativeDispatcher : MonoBehaviour
{
    public static NativeDispatcher Instance { get; private set; }

    private readonly Dictionary<string, Action<string>> events = new Dictionary<string, Action<string>>();

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void RegisterEvent(string eventName, Action<string> handler)
    {
        events[eventName] = handler;
    }

    public void RemoveEvent(string eventName)
    {
        events.Remove(eventName);
    }

    public bool HasEvent(string eventName)
    {
        return events.ContainsKey(eventName);
    }

    /// <summary>
    /// The native message: the event name, then '|' and the argument.
    /// </summary>
    public void OnNativeMessage(string message)
    {
        if (message == null)
        {
            return;
        }
        int separator = message.IndexOf('|');
        string eventName = separator < 0 ? message : message.Substring(0, separator);
        string argument = separator < 0 ? string.Empty : message.Substring(separator + 1);
        Dispatch(eventName, argument);
    }

    public void Dispatch(string eventName, string argument)
    {
        Action<string> handler;
        if (events.TryGetValue(eventName, out handler) && handler != null)
        {
            handler(argument);
        }
    }
}
