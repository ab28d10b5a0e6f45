/// <summary>
/// Easing curve kinds a pulse can use, from linear up to quintic.
/// </summary>
public enum PulseEffectEasingTypes
{
    Linear,
    Quad,
    Cubic,
    Quartic,
    Quintic
}
