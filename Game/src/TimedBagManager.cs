/*
 * Keeps the player's four bag slots. They are filled from the server's bag list by slot id, and a
 * newly won bag goes into the first empty slot. Waiting times count down from one shared moment of
 * receipt, measured with Time.realtimeSinceStartup, which Time.timeScale doesn't slow. Update
 * turns a waiting bag ready once its time runs out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TimedBagManager : Manager<TimedBagManager>
{
    public const int SlotsNumber = 4;

    /// <summary>
    /// Static, so it is shared by all instances; loading the server list turns it back on.
    /// </summary>
    public static bool AreTimedBagsEnabled = true;

    public bool WhouldWonTimedBag;
    public bool HaveWonTimedBag;
    public TimedBag lastBagWon;

    /// <summary>
    /// The index equals the slot id, and null means an empty slot.
    /// </summary>
    private readonly TimedBag[] slots = new TimedBag[SlotsNumber];

    private float receivedAt;

    public TimedBag[] Slots
    {
        get { return slots; }
    }

    public void Initialize()
    {
        for (int i = 0; i < slots.Length; i++)
        {
            slots[i] = null;
        }
        lastBagWon = null;
    }

    public void Initialize(List<soccer.user_timed_bag> userBags)
    {
        Initialize();
        AreTimedBagsEnabled = true;
        if (userBags == null)
        {
            return;
        }
        for (int i = 0; i < userBags.Count; i++)
        {
            soccer.user_timed_bag bag = userBags[i];
            // Bags with id 0 and slot ids outside 0 to 3 are skipped; when two bags share one slot
            // id, the later one stays.
            if (bag == null || bag.id == 0)
            {
                continue;
            }
            int slot = (int)bag.slot_id;
            if (slot < 0 || slot >= slots.Length)
            {
                continue;
            }
            TimedBag timedBag = CreateBag((int)bag.id, slot);
            timedBag.remainingTimeReceived = (int)bag.remaining_time;
            timedBag.expirationTimeReceived = (int)bag.expiration_time;
            // Time left means waiting; with no time left, an opening bag is ready and any other is
            // collected. For example, remaining 0 with is_opening true gives ready.
            timedBag.state = timedBag.remainingTimeReceived > 0 ? TimedBag.TimedBagState.waiting :
                (bag.is_opening ? TimedBag.TimedBagState.ready : TimedBag.TimedBagState.collected);
            slots[slot] = timedBag;
        }
        // Set after the loop and shared by every slot, so each received time counts from this one
        // moment.
        receivedAt = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Seconds until a waiting bag is ready: the time the server gave, less the time since it was received.
    /// </summary>
    public float RemainingTime(TimedBag bag)
    {
        // For example, 120 seconds received and 30 seconds since receipt gives 90; the result
        // never goes below 0.
        return Math.Max(0f, bag.remainingTimeReceived - (Time.realtimeSinceStartup - receivedAt));
    }

    private void Update()
    {
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i] != null && slots[i].state == TimedBag.TimedBagState.waiting && RemainingTime(slots[i]) <= 0f)
            {
                slots[i].setState(TimedBag.TimedBagState.ready);
            }
        }
    }

    private TimedBag CreateBag(int bagId, int slot)
    {
        TimedBag timedBag = new TimedBag();
        timedBag.slotId = slot;
        timedBag.data = ConfigurationManager.Instance != null ? ConfigurationManager.Instance.GetTimedBagInfo(bagId) : null;
        // An id the configuration doesn't know still gets data that carries only the id, so its
        // TimeMax is 0.
        if (timedBag.data == null)
        {
            timedBag.data = new TimedBagData();
            timedBag.data.id = bagId;
        }
        timedBag.timeMax = timedBag.data.TimeMax;
        return timedBag;
    }

    public bool AddBagInSlot(int bagId)
    {
        // Takes the lowest free slot and records the bag as the last one won; returns false when
        // all four slots are full.
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i] == null)
            {
                TimedBag timedBag = CreateBag(bagId, i);
                slots[i] = timedBag;
                lastBagWon = timedBag;
                return true;
            }
        }
        return false;
    }

    public int FullSlotsNumber()
    {
        int count = 0;
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i] != null)
            {
                count++;
            }
        }
        return count;
    }

    public bool IsThereBagReady()
    {
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i] != null && slots[i].state == TimedBag.TimedBagState.ready)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsThereBagOpening()
    {
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i] != null && slots[i].state == TimedBag.TimedBagState.waiting)
            {
                return true;
            }
        }
        return false;
    }

    public float TimeToOpeningBags()
    {
        float remaining = 0f;
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i] != null && slots[i].state == TimedBag.TimedBagState.waiting)
            {
                // Returns the longest wait among waiting bags: 90 and 300 seconds left gives 300,
                // and 0 when no bag is waiting.
                remaining = Math.Max(remaining, RemainingTime(slots[i]));
            }
        }
        return remaining;
    }
}
