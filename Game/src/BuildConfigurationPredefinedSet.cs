/// <summary>
/// Names the predefined build configurations, from none and editor through development and test to
/// live.
/// </summary>
public enum BuildConfigurationPredefinedSet
{
    NONE,
    EDITOR,
    DEVELOPMENT,
    TEST_CONFIG,
    TEST_BUNDLES,
    LIVE
}
