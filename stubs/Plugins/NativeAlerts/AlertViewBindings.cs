// Stand-in for the native alert-box plugin: the alert is recorded (plain state); nothing is shown.
using System.Collections.Generic;
using UnityEngine;

public static class AlertViewBindings
{
    public class Alert
    {
        public string Title;
        public string Message;
        public string CancelButton;
        public string[] OtherButtons;
    }

    public static readonly List<Alert> ShownAlerts = new List<Alert>();

    public static void AlertBox(string title, string message, string cancelButton, string[] otherButtons, bool isHtml)
    {
        ShownAlerts.Add(new Alert { Title = title, Message = message, CancelButton = cancelButton, OtherButtons = otherButtons ?? new string[0] });
        Debug.Log("[Alert] " + title + ": " + message);
    }
}
