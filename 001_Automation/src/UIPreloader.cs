using UnityEngine;

/// <summary>
/// The first stage load at start: DEFAULT_SCENE is the stage loaded when none was played before,
/// and preloading is true while it loads.
/// </summary>
public class UIPreloader : MonoBehaviour
{
    public const string DEFAULT_SCENE = "Stage_02";

    public static bool preloading;
}
