/// <summary>
/// One configured trigger: its id, the event that fires it, whether it fires only once per device,
/// and its name=value conditions.
/// </summary>
public class ClientTriggerDescription
{
    public int id;
    public ClientTriggerEventType eventType;
    public bool isSingle;
    public string parameters;

    public ClientTriggerDescription(int id, ClientTriggerEventType eventType, bool isSingle, string parameters)
    {
        this.id = id;
        this.eventType = eventType;
        this.isSingle = isSingle;
        this.parameters = parameters;
    }
}
