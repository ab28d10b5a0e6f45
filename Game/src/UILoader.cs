/*
 * A single manager shows the loader and an optional background and, when asked, turns UIRoot input
 * off until LoadingEnd. The blockedInputs flag records whether this loader turned input off.
 * LoadingEnd turns input back on only in that case and leaves it alone after a start that did not
 * block.
 */
using UnityEngine;

/// <summary>
/// The loading spinner over the UI; while it shows, it can block the inputs.
/// </summary>
public class UILoader : Manager<UILoader>
{
    public GameObject loaderGo;

    public GameObject backgroundGo;

    public bool IsLoading { get; private set; }

    private bool blockedInputs;

    /// <summary>
    /// Calls are not counted: two blocking starts followed by one end turn input back on.
    /// </summary>
    public void LoadingStart(bool withBackground, bool blockInputs)
    {
        IsLoading = true;
        if (loaderGo != null)
        {
            loaderGo.SetActive(true);
        }
        if (backgroundGo != null)
        {
            backgroundGo.SetActive(withBackground);
        }
        if (blockInputs)
        {
            blockedInputs = true;
            UIRoot.InputsEnabled = false;
        }
    }

    public void LoadingEnd()
    {
        IsLoading = false;
        if (loaderGo != null)
        {
            loaderGo.SetActive(false);
        }
        if (backgroundGo != null)
        {
            backgroundGo.SetActive(false);
        }
        if (blockedInputs)
        {
            blockedInputs = false;
            UIRoot.InputsEnabled = true;
        }
    }
}
