/// <summary>
/// Achievement event type: a shot ended (its result, target type, distance and bonuses in the data).
/// </summary>
public class shot
{
}
