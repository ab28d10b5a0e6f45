public interface ISpecialEventStateListener
{
}
