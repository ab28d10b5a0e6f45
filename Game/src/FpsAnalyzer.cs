using UnityEngine;

// Watches the frame rate: its reference value (the average of the last frames) and whether it
// swings.
public class FpsAnalyzer
{
    readonly float[] samples;
    int count;
    int next;

    public FpsAnalyzer(int frames = 60)
    {
        samples = new float[Mathf.Max(frames, 2)];
    }

    public void AddFrame(float deltaTime)
    {
        if (deltaTime <= 0f)
            return;
        samples[next] = 1f / deltaTime;
        next = (next + 1) % samples.Length;
        if (count < samples.Length)
            ++count;
    }

    public int GetCurrentRefFps()
    {
        if (count == 0)
            return 0;
        float sum = 0f;
        for (int i = 0; i < count; ++i)
            sum += samples[i];
        return Mathf.RoundToInt(sum / count);
    }

    // True when the frame rate moves more than a fifth around its reference.
    public bool IsFluctuating()
    {
        if (count < 2)
            return false;
        float reference = GetCurrentRefFps();
        float min = float.MaxValue, max = float.MinValue;
        for (int i = 0; i < count; ++i)
        {
            min = Mathf.Min(min, samples[i]);
            max = Mathf.Max(max, samples[i]);
        }
        return reference > 0f && (max - min) / reference > 0.4f;
    }
}
