/// <summary>
/// Events a client trigger can wait for; None has value 0.
/// </summary>
public enum ClientTriggerEventType
{
    None,
    LevelUp
}
