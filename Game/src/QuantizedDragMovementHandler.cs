using UnityEngine;

// Drags the career map in steps (one stage per step) while the user may interact with it.
public class QuantizedDragMovementHandler : MonoBehaviour
{
    public float stepSize = 1f;

    public bool UserInteractable { get; private set; } = true;
    public int CurrentStep { get; private set; }

    public void SetUserInteractable(bool value)
    {
        UserInteractable = value;
    }

    public void MoveSteps(int steps)
    {
        if (!UserInteractable)
            return;
        CurrentStep = Mathf.Max(0, CurrentStep + steps);
        transform.localPosition = new Vector3(CurrentStep * stepSize, transform.localPosition.y, transform.localPosition.z);
    }
}
