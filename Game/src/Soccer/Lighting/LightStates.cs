/*
 * The lighting setups that LightingManager switches between.
 */
namespace Soccer.Lighting
{
    public enum LightStates
    {
        None,
        Striker,
        Goalkeeper
    }
}
