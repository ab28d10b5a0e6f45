// Customization slots the player's choices are saved in beyond the character's own slots.
public enum CATEGORY
{
    Balls = 1
}
