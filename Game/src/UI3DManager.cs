/*
 * Shows one background 3D scene at a time by activating its child object and deactivating the
 * others, and turns the UI 3D camera on or off to match. Awake fills the scene list from the
 * children when the inspector list is empty, then hides all scenes. ShowScene and HideScene set
 * CurrentScene, which PlayAnimation uses to find the animators to drive and ResumeRendering uses
 * to decide whether the camera comes back. RenderingPaused overrides every camera request: while
 * it is set, SetCamera always switches the camera off.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The 3D scenes drawn behind the menus (the striker on the main page, the players of the match
/// making and reward pages): one child object per scene, named after it; one shows at a time
/// through the UI 3D camera.
/// </summary>
public class UI3DManager : Manager<UI3DManager>
{
    public List<GameObject> scenes = new List<GameObject>();

    public string CurrentScene { get; private set; }

    public bool RenderingPaused { get; private set; }

    public string LastAnimation { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        // A list filled in the inspector wins; the children are only collected when nothing was
        // assigned.
        if (scenes.Count == 0)
        {
            foreach (Transform child in transform)
            {
                scenes.Add(child.gameObject);
            }
        }
        foreach (GameObject scene in scenes)
        {
            if (scene != null)
            {
                scene.SetActive(false);
            }
        }
    }

    public void ShowScene(string sceneName, bool instant = false, bool keepAnimation = false)
    {
        GameObject target = null;
        foreach (GameObject scene in scenes)
        {
            if (scene == null)
            {
                continue;
            }
            bool match = scene.name == sceneName;
            scene.SetActive(match);
            if (match)
            {
                target = scene;
            }
        }
        if (target == null)
        {
            // An unknown name gets an empty child of that name, added to the list. A second
            // ShowScene with the same name then finds it instead of creating another.
            target = new GameObject(sceneName);
            target.transform.SetParent(transform, false);
            scenes.Add(target);
        }
        CurrentScene = sceneName;
        // keepAnimation lets a caller switch scenes without losing the recorded LastAnimation.
        if (!keepAnimation)
        {
            LastAnimation = null;
        }
        SetCamera(true);
    }

    public void HideScene(bool instant = false)
    {
        foreach (GameObject scene in scenes)
        {
            if (scene != null)
            {
                scene.SetActive(false);
            }
        }
        CurrentScene = null;
        SetCamera(false);
    }

    public void PlayAnimation(string animationName, bool loop)
    {
        // The name is recorded even when no scene is current, so LastAnimation can name an
        // animation that never played.
        LastAnimation = animationName;
        GameObject scene = scenes.Find(s => s != null && s.name == CurrentScene);
        if (scene == null)
        {
            return;
        }
        // Every Animator under the scene plays the same state name; there is no loop handling, so
        // the loop argument does not change anything here.
        foreach (Animator animator in scene.GetComponentsInChildren<Animator>())
        {
            animator.Play(animationName);
        }
    }

    public void PauseRendering()
    {
        RenderingPaused = true;
        SetCamera(false);
    }

    public void ResumeRendering()
    {
        RenderingPaused = false;
        // The camera only returns if a scene is still shown; after HideScene it stays off.
        SetCamera(CurrentScene != null);
    }

    private void SetCamera(bool on)
    {
        if (UIRoot.Instance != null && UIRoot.Instance.UI3DCamera != null)
        {
            // Example: ShowScene while paused leaves the camera off; ResumeRendering then turns it
            // on.
            UIRoot.Instance.UI3DCamera.gameObject.SetActive(on && !RenderingPaused);
        }
    }
}
