// Stand-in for Sfs2X.Logging.LogLevel of the SmartFox 2X client: the level a log listener is added
// for (SmartFox.AddLogListener); a listener gets messages of its level and above.
namespace Sfs2X.Logging
{
	public enum LogLevel
	{
		DEBUG = 100,
		WARN = 300
	}
}
