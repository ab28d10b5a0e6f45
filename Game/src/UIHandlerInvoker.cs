using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Tells the other components of a page or popup that it shows or hides: each gets the first of
/// the handler names it declares that takes the page (or popup) as its only parameter, as the
/// screens name them (Signal_OnShow, OnShow, OnEnter ...).
/// </summary>
public static class UIHandlerInvoker
{
    public static readonly string[] ShowHandlers = { "Signal_OnShow", "OnShow", "OnEnter" };

    public static readonly string[] HideHandlers = { "Signal_OnHide", "OnExit", "OnHide" };

    public static readonly string[] PauseHandlers = { "Signal_OnPause", "OnPause" };

    public static readonly string[] ResumeHandlers = { "Signal_OnResume", "OnResume" };

    /// <summary>
    /// With a configured message name, that message is sent instead (SendMessage with the sender).
    /// </summary>
    public static void Notify(Component sender, string configuredMessage, string[] handlerNames)
    {
        if (!string.IsNullOrEmpty(configuredMessage))
        {
            sender.gameObject.SendMessage(configuredMessage, sender, SendMessageOptions.DontRequireReceiver);
            return;
        }
        foreach (MonoBehaviour receiver in sender.GetComponents<MonoBehaviour>())
        {
            if (receiver == null || receiver == sender)
            {
                continue;
            }
            MethodInfo handler = FindHandler(receiver.GetType(), handlerNames, sender.GetType());
            if (handler == null)
            {
                continue;
            }
            object result = handler.Invoke(receiver, new object[] { sender });
            IEnumerator routine = result as IEnumerator;
            if (routine != null)
            {
                receiver.StartCoroutine(routine);
            }
        }
    }

    private static MethodInfo FindHandler(Type type, string[] names, Type senderType)
    {
        foreach (string name in names)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name != name)
                    {
                        continue;
                    }
                    ParameterInfo[] parameters = method.GetParameters();
                    if (parameters.Length == 1 && parameters[0].ParameterType.IsAssignableFrom(senderType))
                    {
                        return method;
                    }
                }
            }
        }
        return null;
    }
}
