/*
 * Severity levels for local log lines, written by name into each line.
 */
namespace Client.Enums
{
    public enum LogType
    {
        Inforamtion,
        Warning,
        Error
    }
}
