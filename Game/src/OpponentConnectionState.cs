/// <summary>
/// Two states an opponent's connection can be in: connected or waiting.
/// </summary>
public enum OpponentConnectionState
{
    Connected,
    Waiting
}
