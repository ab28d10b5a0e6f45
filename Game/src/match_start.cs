/// <summary>
/// Achievement event type: a match started (its game type and opponent in the data).
/// </summary>
public class match_start
{
}
