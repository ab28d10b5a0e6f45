/*
 * Integer severity codes for log messages, spaced by hundreds from DEBUG to ERROR.
 */
namespace Automation
{
	public class LogMessageCodes
	{
		public const int DEBUG = 100;
		public const int INFO = 200;
		public const int WARNING = 300;
		public const int ERROR = 400;

		public LogMessageCodes()
		{
			return;
		}
	}
}
