/*
 * Shows a frame rate in a UI Text, averaged over windows just over half a second long.
 */
using UnityEngine;
using UnityEngine.UI;

public class FpsCounter : MonoBehaviour
{
    public Text FPSText;

    private int frameCount;
    private float totalTime;
    private int fps;

    void Update()
    {
        frameCount++;
        totalTime += Time.deltaTime;

        if (totalTime > 0.5f)
        {
            // For example, 31 frames in 0.52 seconds gives 59.6, which rounds to 60.
            fps = (int) Mathf.Round(frameCount / totalTime);
            frameCount = 0;
            totalTime = 0;

            FPSText.text = "FPS " + fps;
        }
    }
}
