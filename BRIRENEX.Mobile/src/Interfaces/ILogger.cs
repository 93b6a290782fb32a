/*
 * Contract for printing a single log message string.
 */
namespace BRIRENEX.Mobile.Interfaces
{
    public interface ILogger
    {
        void PrintLoggerMessage(string message);
    }
}
