/// <summary>
/// Client connection and match states, valued 0 to 6 in listed order.
/// </summary>
public enum ClientState
{
    Offline,
    Connecting,
    Logging,
    Offgame,
    Matching,
    Rematching,
    Playing
}
