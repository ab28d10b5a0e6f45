/*
 * Map presentation of one chapter. It holds the name and UI ids, the tier logo tint (white by
 * default) and the stadium's orientation, position and rotation. For each of the lower, main,
 * next-stadium and coming-soon views it gives a position paired with a drag position.
 */
using UnityEngine;

public class CareerChapterUiData
{
    public enum OrientationConfiguration
    {
        Left,
        Right,
        Center
    }

    public int ID;
    public string chapterName;
    public string FlagUiId;
    public string TextUiId;
    public Color tierLogoColor = Color.white;
    public int configurationId;
    public OrientationConfiguration stadiumOrientation;
    public Vector3 stadiumPosition;
    public Vector3 stadiumEulerAngles;
    public Vector3 lowerViewPosition;
    public float lowerViewDragPosition;
    public Vector3 mainViewPosition;
    public float mainViewDragPosition;
    public Vector3 nextStadiumViewPosition;
    public float nextStadiumDragPosition;
    public Vector3 comingSoonViewPosition;
    public float comingSoonDragPosition;
}
