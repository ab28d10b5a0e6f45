using UnityEngine;

/// <summary>
/// Deactivates its object once the time given to Init has passed.
/// </summary>
public class DisableAfterTimeout : MonoBehaviour
{
    private float remaining = -1f;

    public void Init(float timeout)
    {
        remaining = timeout;
    }

    private void Update()
    {
        if (remaining < 0f)
        {
            return;
        }
        remaining -= Time.unscaledDeltaTime;
        if (remaining < 0f)
        {
            gameObject.SetActive(false);
        }
    }
}
