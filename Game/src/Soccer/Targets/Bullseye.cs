namespace Soccer.Targets
{
    // The common round target.
    public class Bullseye : MovableTargetBase
    {
    }
}
