using UnityEngine;

// Rates the device: a performance mark from the frame rate while evaluating, and from it the
// performance group (0 lowest) the graphics are set to.
public class DevicePerformanceEvaluator : Manager<DevicePerformanceEvaluator>
{
    const string GroupKey = "PerformanceGroup";

    public int maxPerformanceGroup = 3;
    // Frame rates that reach each group above 0.
    public int[] groupFps = { 25, 40, 55 };

    public FpsAnalyzer fpsAnalyzer = new FpsAnalyzer();

    bool evaluating;
    int group = -1;

    public bool Evaluating { get { return evaluating; } }

    public void SetEvaluation(bool value)
    {
        evaluating = value;
        if (!value && fpsAnalyzer.GetCurrentRefFps() > 0)
        {
            group = GroupFor(fpsAnalyzer.GetCurrentRefFps());
            PlayerPrefs.SetInt(GroupKey, group);
        }
    }

    void Update()
    {
        if (evaluating)
            fpsAnalyzer.AddFrame(Time.unscaledDeltaTime);
    }

    int GroupFor(int fps)
    {
        int g = 0;
        for (int i = 0; i < groupFps.Length; ++i)
        {
            if (fps >= groupFps[i])
                g = i + 1;
        }
        return Mathf.Min(g, maxPerformanceGroup);
    }

    public int GetPerformanceGroup()
    {
        if (group < 0)
            group = PlayerPrefs.GetInt(GroupKey, maxPerformanceGroup);
        return group;
    }

    public int GetMaxPerformanceGroup()
    {
        return maxPerformanceGroup;
    }

    // The reference frame rate measured, or the group's own when nothing was measured.
    public float GetPerformanceMark()
    {
        int fps = fpsAnalyzer.GetCurrentRefFps();
        if (fps > 0)
            return fps;
        int g = GetPerformanceGroup();
        return g > 0 && g <= groupFps.Length ? groupFps[g - 1] : 60f;
    }
}
