/*
 * Named boolean constants for reporting a test outcome, with true meaning success.
 */
namespace Automation
{
	public class TestSuccessOrFailure
	{
		public const bool SUCCESS = true;
		public const bool FAILURE = false;

		public TestSuccessOrFailure()
		{
			return;
		}
	}
}
