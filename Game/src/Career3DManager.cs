/*
 * Load runs LoadTask, which waits one frame and then activates careerRoot and marks the map
 * loaded, unless AbortLoading cleared the loading flag in the meantime. PauseRendering and
 * ResumeRendering switch the map camera off and on. UpdateCareerUpdateData keeps the last result
 * for later reads.
 */
using System.Collections;
using UnityEngine;

// The 3D career map: loaded on demand, drawn only while shown, and updated with the stage just
// played (won or not, stars): a better result raises the stage's and its chapter's stars.
public class Career3DManager : Manager<Career3DManager>
{
    public Camera career3DCamera;
    public QuantizedDragMovementHandler quantizedDragMovementHandler;
    public GameObject careerRoot;

    bool loaded;
    bool loading;

    public bool RenderingPaused { get; private set; }
    public CareerStageData LastStage { get; private set; }
    public bool LastStageWon { get; private set; }
    public int LastStageStars { get; private set; }

    public bool IsLoaded()
    {
        return loaded;
    }

    public void Load()
    {
        // Ignored while loading or once loaded; only EndCareer(true) lets a later Load run again.
        if (loaded || loading)
            return;
        loading = true;
        StartCoroutine(LoadTask());
    }

    IEnumerator LoadTask()
    {
        yield return null;
        if (!loading)
            yield break;
        loading = false;
        loaded = true;
        if (careerRoot != null)
            careerRoot.SetActive(true);
    }

    public void AbortLoading()
    {
        loading = false;
    }

    public void EndCareer(bool unload)
    {
        if (careerRoot != null)
            careerRoot.SetActive(false);
        if (unload)
            loaded = false;
    }

    public void PauseRendering()
    {
        RenderingPaused = true;
        if (career3DCamera != null)
            career3DCamera.enabled = false;
    }

    public void ResumeRendering()
    {
        RenderingPaused = false;
        if (career3DCamera != null)
            career3DCamera.enabled = true;
    }

    public void UpdateCareerUpdateData(CareerStageData stage, bool won, int stars)
    {
        LastStage = stage;
        LastStageWon = won;
        LastStageStars = stars;
        if (stage != null && stars > stage.stars)
        {
            // Example: a stage at 1 star replayed for 3 raises its chapter by 2 and the stage to
            // 3; a result of 1 or fewer changes no stars. This needs CareerManager.Instance.
            CareerChapterData chapter = CareerManager.Instance.GetChapterData(stage.chapterID);
            if (chapter != null)
                chapter.stars += stars - stage.stars;
            stage.stars = stars;
        }
    }
}
