/// <summary>
/// Achievement event type: a ball was collected (from a bag or an update of the inventory).
/// </summary>
public class ball_collected
{
}
