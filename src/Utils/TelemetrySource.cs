namespace Wellarex.Utils
{
    /// <summary>
    /// The part of the library that wrote a log line.
    /// </summary>
    public enum TelemetrySource
    {
        DOTNETLIB,
        ProjectLoader
    }
}
