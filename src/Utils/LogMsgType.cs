namespace Wellarex.Utils
{
    /// <summary>
    /// The kind of a log line.
    /// </summary>
    public enum LogMsgType
    {
        INFORMATIVE,
        ERROR
    }
}
