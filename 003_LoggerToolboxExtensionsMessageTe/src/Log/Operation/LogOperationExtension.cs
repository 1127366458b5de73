using Microsoft.Extensions.Logging;
using Serilog.Core;

namespace LoggerToolbox.Extensions.MessageTemplates.Log.Operation;

/// <summary>
///     This class contains the extension method to log operation results
/// </summary>
public static class LogOperationExtension
{
    private const string OperationStatusMessage = "{Operation} ran with {Status} and exited with {Message}";
    private const string OperationStatus = "{Operation} ran with {Status}";
    
    /// <summary>
    ///     Writes a log to the logger for the provided operation and status.
    ///     Custom message can be provided.
    ///     <para>
    ///         Method will always write as information if it was successful.
    ///         If it wasn't successful if will write as a warning.
    ///     </para>
    /// </summary>
    [MessageTemplateFormatMethod("messageTemplate")]
    public static void LogOperation(this ILogger logger, string operation, OperationStatusType status,
        string messageTemplate = "No message",
        params object[] propertyValues)
    {
        switch (status)
        {
            case OperationStatusType.Success:
                // Replace splices the caller's template in place of {Message}. Its own
                // placeholders then follow {Operation} and {Status}, so their values are appended
                // after operation and status.
                logger.LogInformation(OperationStatusMessage.Replace("{Message}", messageTemplate),
                    new object[] { operation, status }.Concat(propertyValues).ToArray());
                break;
            case OperationStatusType.Fail:
                logger.LogWarning(OperationStatusMessage.Replace("{Message}", messageTemplate),
                    new object[] { operation, status }.Concat(propertyValues).ToArray());
                break;
            default:
                // An unlisted status throws and nothing is logged.
                throw new ArgumentOutOfRangeException(nameof(status), status, null);
        }
    }

    /// <summary>
    ///     Writes a log to the logger for the provided operation and status.
    ///     <para>
    ///         Method will always write as information if it was successful.
    ///         If it wasn't successful if will write as a warning.
    ///     </para>
    /// </summary>
    public static void LogOperation(this ILogger logger, string operation, OperationStatusType status)
    {
        switch (status)
        {
            case OperationStatusType.Success:
                // On success, Status receives the string name, while on failure it receives the
                // enum value. Structured sinks may store the two differently.
                logger.LogInformation(OperationStatus, operation, status.ToString());
                break;
            case OperationStatusType.Fail:
                logger.LogWarning(OperationStatus, operation, status);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(status), status, null);
        }
    }
}
