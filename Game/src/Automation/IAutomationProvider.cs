/*
 * Declares an empty interface in the Automation namespace, with no members.
 */
namespace Automation
{
	public interface IAutomationProvider
	{
	}
}
