/*
 * SetData installs the list that Trigger scans. Each trigger that fires gets a fresh uid, is
 * stored under it in Pending when the server is to be told, and is passed with it to
 * OnTriggerFired listeners. ReceiveAckFromServer drops that uid from Pending. The once-only mark
 * lives in PlayerPrefs and lasts across restarts, while uids and pending entries live only in
 * memory.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Holds the client triggers of the configuration and fires those whose event happens and whose
/// parameters ("name=value;name=value", all must match) fit the event's values. A single trigger
/// fires once per device. Fired triggers wait in Pending until the server acknowledges them.
/// </summary>
public class ClientTriggersManager : Manager<ClientTriggersManager>
{
    private const string FIRED_KEY = "client_trigger_fired_";

    private List<ClientTriggerDescription> triggers = new List<ClientTriggerDescription>();
    private readonly Dictionary<long, ClientTriggerDescription> pending = new Dictionary<long, ClientTriggerDescription>();
    /// <summary>
    /// Taken for every firing, whether or not the server is told, so uids do not repeat within a
    /// run.
    /// </summary>
    private long nextUid = 1;

    public event Action<long, ClientTriggerDescription> OnTriggerFired;

    public IDictionary<long, ClientTriggerDescription> Pending
    {
        get { return pending; }
    }

    public void SetData(List<ClientTriggerDescription> triggersList)
    {
        // A null list becomes an empty one, so Trigger never meets null.
        triggers = triggersList ?? new List<ClientTriggerDescription>();
    }

    public List<ClientTriggerDescription> GetData()
    {
        return triggers;
    }

    public void Trigger(ClientTriggerEventType eventType, bool notifyServer, params TypedParameter[] parameters)
    {
        for (int i = 0; i < triggers.Count; i++)
        {
            ClientTriggerDescription trigger = triggers[i];
            if (trigger.eventType != eventType || !ParametersMatch(trigger.parameters, parameters))
            {
                continue;
            }
            if (trigger.isSingle)
            {
                // The key joins the prefix and the id, so trigger 7 is recorded as
                // "client_trigger_fired_7"; it is set and saved before listeners run.
                if (PlayerPrefs.GetInt(FIRED_KEY + trigger.id, 0) > 0)
                {
                    continue;
                }
                PlayerPrefs.SetInt(FIRED_KEY + trigger.id, 1);
                PlayerPrefs.Save();
            }
            long uid = nextUid++;
            if (notifyServer)
            {
                pending[uid] = trigger;
            }
            Debug.Log("Client trigger " + trigger.id + " fired for " + eventType);
            if (OnTriggerFired != null)
            {
                OnTriggerFired(uid, trigger);
            }
        }
    }

    public void ReceiveAckFromServer(long uid)
    {
        pending.Remove(uid);
    }

    private static bool ParametersMatch(string triggerParameters, TypedParameter[] parameters)
    {
        // A trigger without conditions matches every event of its type.
        if (string.IsNullOrEmpty(triggerParameters))
        {
            return true;
        }
        // Pieces without exactly one '=' are skipped, so a trailing ';' or "a=b=c" adds no
        // condition.
        foreach (string condition in triggerParameters.Split(';'))
        {
            string[] pair = condition.Split('=');
            if (pair.Length != 2)
            {
                continue;
            }
            string name = pair[0].Trim();
            string expected = pair[1].Trim();
            // The first parameter with exactly that name is used; a null array counts as empty, so
            // any condition then fails.
            TypedParameter parameter = Array.Find(parameters ?? new TypedParameter[0], p => p.name == name);
            if (parameter == null || parameter.value == null)
            {
                return false;
            }
            // Invariant formatting makes a value of 0.5 read "0.5" on any locale before the text
            // comparison.
            string actual = Convert.ToString(parameter.value, CultureInfo.InvariantCulture);
            if (actual != expected)
            {
                return false;
            }
        }
        return true;
    }
}
