/*
 * Declares the SubState class with only a constructor that does nothing.
 */
namespace Automation
{
	public class SubState
	{
		public SubState()
		{
			return;
		}
	}
}
