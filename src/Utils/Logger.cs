using System;

namespace Wellarex.Utils
{
    /// <summary>
    /// Writes each log line to standard error; nothing is sent anywhere else.
    /// </summary>
    public class Logger
    {
        private static readonly Logger _instance = new Logger();

        private Logger()
        {
        }

        public static Logger getInstance()
        {
            return _instance;
        }

        public void log(string message)
        {
            log(message, LogMsgType.INFORMATIVE);
        }

        public void log(string message, LogMsgType type)
        {
            Console.Error.WriteLine(type + ": " + message);
        }

        /// <summary>
        /// The text is appended only when it is not empty.
        /// </summary>
        public void log(string message, LogMsgType type, string text, TelemetrySource source)
        {
            string line = type + " " + source + ": " + message;
            if (!string.IsNullOrEmpty(text))
            {
                line = line + " " + text;
            }
            Console.Error.WriteLine(line);
        }
    }
}
