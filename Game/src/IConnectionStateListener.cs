/// <summary>
/// Receives a notice that the connection is lost, with a relogin flag chosen by the caller.
/// </summary>
public interface IConnectionStateListener
{
    void OnConnectionLost(bool relogin);
}
