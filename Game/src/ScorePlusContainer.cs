/*
 * Spawns one points notice per call as a child of this object and writes the score text into the
 * notice's first Text component. The multiple-points variant can destroy its notice after a
 * lifetime. Every notice is tracked, so it can be hidden or destroyed all at once. Destroyed
 * notices are dropped from tracking on the next add.
 */
using System.Collections.Generic;
using Soccer.Targets;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "+points" notices of the in-game page: each hit instantiates a notice from the prefab
/// showing the points scored and any extra score.
/// </summary>
public class ScorePlusContainer : MonoBehaviour
{
    public GameObject pointsNoticePrefab;

    public GameObject multiplePointsNoticePrefab;

    /// <summary>
    /// May still list notices destroyed by a timed Destroy until the next AddNotice removes them.
    /// </summary>
    private readonly List<GameObject> instantiated = new List<GameObject>();

    public int NoticeCount
    {
        get { return instantiated.Count; }
    }

    public void ShowPlayerPointsNotice(int points, int extraScore, TargetHit hit)
    {
        AddNotice(pointsNoticePrefab, FormatPoints(points, extraScore));
    }

    public void ShowMultiplePlayerPointsNotice(int points, int extraScore, TargetHit hit, float life)
    {
        // Falls back to the single-notice prefab when no multiple-points prefab is set.
        GameObject notice = AddNotice(multiplePointsNoticePrefab != null ? multiplePointsNoticePrefab : pointsNoticePrefab, FormatPoints(points, extraScore));
        if (notice != null && life > 0f)
        {
            // A life of zero or less keeps the notice until ClearInstantiated.
            Destroy(notice, life);
        }
    }

    public void HidePlayerPointsNotice()
    {
        foreach (GameObject notice in instantiated)
        {
            if (notice != null)
            {
                // Hidden notices stay tracked and are destroyed by ClearInstantiated.
                notice.SetActive(false);
            }
        }
    }

    public void ClearInstantiated()
    {
        foreach (GameObject notice in instantiated)
        {
            if (notice != null)
            {
                Destroy(notice);
            }
        }
        instantiated.Clear();
    }

    private static string FormatPoints(int points, int extraScore)
    {
        // Example: 10 points with 5 extra gives "+10 +5". With no extra score it gives "+10".
        return extraScore > 0 ? "+" + points + " +" + extraScore : "+" + points;
    }

    private GameObject AddNotice(GameObject prefab, string label)
    {
        // A missing prefab adds nothing and returns null.
        if (prefab == null)
        {
            return null;
        }
        GameObject notice = Instantiate(prefab, transform);
        // Activated in case the prefab was saved inactive.
        notice.SetActive(true);
        Text text = notice.GetComponentInChildren<Text>();
        if (text != null)
        {
            text.text = label;
        }
        // Removes notices already destroyed so the list doesn't keep growing.
        instantiated.RemoveAll(n => n == null);
        instantiated.Add(notice);
        return notice;
    }
}
