using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A short negative notice (something could not be done) that closes by itself after a while.
/// </summary>
public class UIFeedbackNegativeMessage : MonoBehaviour
{
    private static string pendingMessage;

    public Text tfMessage;

    public float showTime = 2f;

    private float timer;

    public string Message { get; private set; }

    public static void Setup(string msg)
    {
        pendingMessage = msg;
    }

    public void OnShow()
    {
        Message = pendingMessage;
        if (tfMessage != null)
        {
            tfMessage.text = pendingMessage;
        }
        timer = showTime;
    }

    public void OnHide()
    {
        timer = 0f;
    }

    private void Update()
    {
        if (timer <= 0f)
        {
            return;
        }
        timer -= Time.unscaledDeltaTime;
        if (timer <= 0f)
        {
            UIRoot.Instance.RemoveFeedbackNegativeMessage();
        }
    }
}
