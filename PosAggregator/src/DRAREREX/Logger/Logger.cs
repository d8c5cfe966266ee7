/*
 * Single shared instance that forwards each WriteLine message to every ILoggerEvents listener its
 * base class yields when enumerated.
 */
using DRAREREX.Misc;

namespace DRAREREX.Logger
{
	class Logger : DRAREREXNotification<ILoggerEvents>, ILoggerEvents
    {
		static Logger _instance = new Logger();
		static public Logger Instance { get { return _instance; } }

		public void WriteLine(string message)
        {
            foreach (var l in this)
            {
                l.WriteLine(message);
            }
        }
    }
}
