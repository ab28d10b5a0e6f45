/*
 * String tags added to log messages to mark their severity or topic; InputNativeJavaImplementation
 * puts DEBUG and SWEAR in front of its messages.
 */
namespace Automation
{
	public class LogTags
	{
		public const string ERROR = "EEE";
		public const string WARNING = "WWW";
		public const string ALL = "@@@";
		public const string DEBUG = "@@";
		public const string INFO = "III";
		public const string MCGYVER = "MCG";
		public const string LUAAPI = "LUAAPI";
		public const string BYTESCHECK = "BYTESCHECK";
		public const string SWEAR = " #@[]#@! ";

		public LogTags()
		{
			return;
		}
	}
}
