using System.Collections.Generic;
using UnityEngine;

// Objects to keep active for a few frames (so their assets get loaded and drawn once).
public class FrameDelayedObjectActivationRequest
{
    public List<GameObject> ObjectsToBeActivated = new List<GameObject>();
    public int FramesToWait = 2;
}
