/*
 * Shows queued notifications one at a time from a frame-driven state machine. Update takes the
 * head of the queue, counts down its Delay, then marks it shown and logs its text. It then counts
 * down its Duration and clears it, and the next item is taken on the following frame. The accept
 * and decline signals end the shown item early and pass the answer to it. Removing by type clears
 * both the queue and the item in progress.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SoccerNotification
{
    /// <summary>
    /// Shows the queued in-game notifications one after another: each waits its delay, then stays
    /// shown for its duration.
    /// </summary>
    public class NotificationsManager : MonoBehaviour
    {
        public static NotificationsManager Instance { get; private set; }

        private readonly List<NotifData> queue = new List<NotifData>();
        /// <summary>
        /// The item taken from the queue is held through both its delay phase and its shown phase;
        /// showing tells the two apart.
        /// </summary>
        private NotifData current;
        private float timer;
        private bool showing;

        public NotifData Current
        {
            // This is null during the delay phase, so the answer buttons do nothing before the
            // item appears.
            get { return showing ? current : null; }
        }

        public int QueuedCount
        {
            get { return queue.Count; }
        }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public void EnqueueNotification(NotifData data)
        {
            if (data != null)
            {
                queue.Add(data);
            }
        }

        public void RemoveNotificationsOfType(NotificationType type)
        {
            queue.RemoveAll(n => n.Type == type);
            if (current != null && current.Type == type)
            {
                current = null;
                showing = false;
            }
        }

        /// <summary>The answer buttons of the notification shown: it is answered and goes.</summary>
        public void Signal_OnAcceptRelease()
        {
            Answer(true);
        }

        public void Signal_OnDeclineRelease()
        {
            Answer(false);
        }

        private void Answer(bool accept)
        {
            NotifData answered = Current;
            if (answered == null)
            {
                return;
            }
            // The item is cleared before Accept or Decline runs, so a handler that enqueues or
            // removes notifications finds no item in progress, and a second press finds nothing to
            // answer.
            current = null;
            showing = false;
            if (accept)
            {
                answered.Accept();
            }
            else
            {
                answered.Decline();
            }
        }

        private void Update()
        {
            if (current == null)
            {
                if (queue.Count == 0)
                {
                    return;
                }
                current = queue[0];
                queue.RemoveAt(0);
                timer = current.Delay;
                showing = false;
            }
            // The frame time is also subtracted on the frame the item is taken, so a Delay of 0
            // shows it at once. For example, Delay 1 and Duration 3 show it after about 1 s and
            // clear it about 3 s later.
            timer -= Time.deltaTime;
            if (timer > 0f)
            {
                return;
            }
            if (!showing)
            {
                showing = true;
                timer = current.Duration;
                Debug.Log("Notification: " + current.GetText());
            }
            else
            {
                showing = false;
                current = null;
            }
        }
    }
}
