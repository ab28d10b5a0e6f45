/*
 * Activates queued groups of objects a set number of frames apart and then notifies a listener by
 * message; other components add requests and can poll Busy.
 */
using System.Collections.Generic;
using UnityEngine;

// Runs activation requests one after the other: each request's objects stay active for its
// frames; when the queue is empty the listener gets OnFrameDelayerEnded.
public class FrameDelayer : MonoBehaviour
{
    public GameObject listener;

    readonly Queue<FrameDelayedObjectActivationRequest> requests = new Queue<FrameDelayedObjectActivationRequest>();
    FrameDelayedObjectActivationRequest current;
    int framesLeft;

    public bool Busy { get { return current != null || requests.Count > 0; } }

    public void AddRequest(FrameDelayedObjectActivationRequest request)
    {
        if (request != null)
            requests.Enqueue(request);
    }

    void Update()
    {
        if (current == null)
        {
            if (requests.Count == 0)
                return;
            current = requests.Dequeue();
            // Waits at least one frame, even for zero or negative counts; with 3, the request ends
            // on the third Update after the one that activated its objects.
            framesLeft = Mathf.Max(1, current.FramesToWait);
            foreach (GameObject go in current.ObjectsToBeActivated)
            {
                if (go != null)
                    go.SetActive(true);
            }
            return;
        }

        if (--framesLeft > 0)
            return;
        current = null;
        // The listener hears only once the whole queue has drained; otherwise the next request
        // starts on the following frame.
        if (requests.Count == 0)
        {
            GameObject target = listener;
            // Without a listener the message goes to the gameplay manager's object, and a missing
            // receiver is not treated as an error.
            if (target == null && Manager<Soccer.GameplayManager>.Get() != null)
                target = Manager<Soccer.GameplayManager>.Get().gameObject;
            if (target != null)
                target.SendMessage("OnFrameDelayerEnded", SendMessageOptions.DontRequireReceiver);
        }
    }
}
