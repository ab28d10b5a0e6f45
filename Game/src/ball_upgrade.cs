/// <summary>
/// Achievement event type: a ball was upgraded (a level of power, curve or accuracy bought).
/// </summary>
public class ball_upgrade
{
}
