/*
 * A request only sets a flag, and the work happens once in the next LateUpdate, after the frame's
 * Update calls. Each listed text's resizeTextMaxSize is then capped at the smallest fontSize among
 * them. RequestReset puts back the maxima recorded before the first cap.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Gives a group of best-fit texts one common font size, the smallest any of them needs.
/// </summary>
public class TextBestFitEqualizer : MonoBehaviour
{
    public List<Text> texts = new List<Text>();

    private bool equalizeRequested;

    private readonly Dictionary<Text, int> originalSizes = new Dictionary<Text, int>();

    public void RequestEqualize()
    {
        equalizeRequested = true;
    }

    public void RequestReset()
    {
        // Also cancels an equalize that is still waiting for LateUpdate.
        equalizeRequested = false;
        foreach (KeyValuePair<Text, int> pair in originalSizes)
        {
            pair.Key.resizeTextMaxSize = pair.Value;
        }
        originalSizes.Clear();
    }

    private void LateUpdate()
    {
        if (!equalizeRequested)
        {
            return;
        }
        equalizeRequested = false;
        int size = int.MaxValue;
        foreach (Text text in texts)
        {
            if (text == null)
            {
                continue;
            }
            if (!originalSizes.ContainsKey(text))
            {
                // Recorded only the first time, so equalizing again never replaces the original
                // with a value that is already capped.
                originalSizes[text] = text.resizeTextMaxSize;
            }
            size = Mathf.Min(size, text.fontSize);
        }
        // Still int.MaxValue means the list held no live texts, so nothing is changed.
        if (size == int.MaxValue)
        {
            return;
        }
        foreach (Text text in texts)
        {
            if (text != null)
            {
                text.resizeTextMaxSize = size;
            }
        }
    }
}
