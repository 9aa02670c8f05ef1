/*
 * Severity levels of a log entry, from None (0) up to Fatal (6).
 */
namespace Eldavel.Mobile.Shared.Logging
{
    public enum LogLevel
    {
        None,
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }
}
