namespace Soccer.Targets
{
    // A round target that the ball also bounces off.
    public class AnimatedBullseye : Bullseye
    {
    }
}
