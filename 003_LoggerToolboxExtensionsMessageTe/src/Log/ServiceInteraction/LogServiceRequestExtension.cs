using System.Net;
using Microsoft.Extensions.Logging;

namespace LoggerToolbox.Extensions.MessageTemplates.Log.ServiceInteraction;
using Exception = System.Exception;

/// <summary>
///     This class contains the extension method to log service request messages
/// </summary>
public static class LogServiceRequestExtension
{
    private const string PathOriginStatusCodeMessage =
        "Received {Query} request on {RequestPath} from {OriginIp}, responded with {StatusCode}";

    private const string PathOriginStatusCodeRequestTimeMessage =
        "Received {Query} request on {RequestPath} from {OriginIp}, responded with {StatusCode}. Request took {RequestTimeUsage} ms";
    
    /// <summary>
    /// LoggerMessage.Define parses the template once and caches a delegate per level; the three
    /// delegates share one template and differ only in severity, so the level is chosen by which
    /// delegate is called.
    /// </summary>
    private static readonly Action<ILogger, string, string, string, HttpStatusCode, Exception?> PathOriginStatusCodeDebug
        = LoggerMessage.Define<string, string, string, HttpStatusCode>(LogLevel.Debug, 0, PathOriginStatusCodeMessage);

    private static readonly
        Action<ILogger, string, string, string, HttpStatusCode, Exception?> PathOriginStatusCodeInformation
            = LoggerMessage.Define<string, string, string, HttpStatusCode>(LogLevel.Information, 0,
                PathOriginStatusCodeMessage);

    private static readonly
        Action<ILogger, string, string, string, HttpStatusCode, Exception?> PathOriginStatusCodeWarning
            = LoggerMessage.Define<string, string, string, HttpStatusCode>(LogLevel.Warning, 0,
                PathOriginStatusCodeMessage);

    /// <summary>
    /// The last value placeholder takes a double because callers pass TimeSpan.TotalMilliseconds,
    /// for example 1.5 seconds logs as 1500.
    /// </summary>
    private static readonly
        Action<ILogger, string, string, string, HttpStatusCode, double, Exception?>
        PathOriginStatusCodeRequestTimeDebug
            = LoggerMessage.Define<string, string, string, HttpStatusCode, double>(LogLevel.Debug, 0,
                PathOriginStatusCodeRequestTimeMessage);

    private static readonly
        Action<ILogger, string, string, string, HttpStatusCode, double, Exception?> PathOriginStatusCodeRequestTimeInformation
            = LoggerMessage.Define<string, string, string, HttpStatusCode, double>(LogLevel.Information, 0,
                PathOriginStatusCodeRequestTimeMessage);

    private static readonly
        Action<ILogger, string, string, string, HttpStatusCode, double, Exception?> PathOriginStatusCodeRequestTimeWarning
            = LoggerMessage.Define<string, string, string, HttpStatusCode, double>(LogLevel.Warning, 0,
                PathOriginStatusCodeRequestTimeMessage);

    /// <summary>
    ///     Log service request
    /// </summary>
    /// <remarks>
    ///     This will write a message to the logger.
    ///     The message has been optimized for logging the service request data so data query can be performed on message.
    ///     <para>
    ///         Response status code will infer log type.
    ///         <br />
    ///         - If code is 4xx then Information
    ///         <br />
    ///         - If code is 5xx then Warning
    ///         <br />
    ///         - Else Debug
    ///     </para>
    /// </remarks>
    public static void LogServiceRequest(this ILogger logger, string query, string requestPath, string originIp,
        HttpStatusCode responseStatusCode)
    {
        // Client errors are checked before server errors; the ranges do not overlap, so the order
        // only matters if the ranges are changed.
        if (responseStatusCode.CheckIfClientError())
        {
            PathOriginStatusCodeInformation(logger, query, requestPath, originIp, responseStatusCode, null);
            return;
        }

        if (responseStatusCode.CheckIfServerError())
        {
            PathOriginStatusCodeWarning(logger, query, requestPath, originIp, responseStatusCode, null);
            return;
        }

        // Everything outside 400–599 lands here, including 1xx, 2xx, 3xx and undefined values cast
        // to HttpStatusCode, such as 600 or a negative number.
        PathOriginStatusCodeDebug(logger, query, requestPath, originIp, responseStatusCode, null);
    }

    /// <summary>
    ///     Log service request and add elapsed time for request
    /// </summary>
    /// <remarks>
    ///     This will write a message to the logger.
    ///     The message has been optimized for logging the service request data so data query can be performed on message.
    ///     <para>
    ///         Response status code will infer log type.
    ///         <br />
    ///         - If code is 4xx then Information
    ///         <br />
    ///         - If code is 5xx then Warning
    ///         <br />
    ///         - Else Debug
    ///     </para>
    ///     <para>
    ///         Request elapsed time are writen as milliseconds.
    ///     </para>
    /// </remarks>
    public static void LogServiceRequest(this ILogger logger, string query, string requestPath, string originIp,
        HttpStatusCode responseStatusCode,
        TimeSpan requestTimeUsage)
    {
        if (responseStatusCode.CheckIfClientError())
        {
            PathOriginStatusCodeRequestTimeInformation(logger, query, requestPath, originIp, responseStatusCode,
                requestTimeUsage.TotalMilliseconds,
                null);
            return;
        }

        if (responseStatusCode.CheckIfServerError())
        {
            PathOriginStatusCodeRequestTimeWarning(logger, query, requestPath, originIp, responseStatusCode,
                requestTimeUsage.TotalMilliseconds,
                null);
            return;
        }

        PathOriginStatusCodeRequestTimeDebug(logger, query, requestPath, originIp, responseStatusCode,
            requestTimeUsage.TotalMilliseconds, null);
    }

    /// <summary>
    /// The range is inclusive, so 400 and 499 both count, and the check runs on the numeric value,
    /// so undefined codes in the range still match.
    /// </summary>
    private static bool CheckIfClientError(this HttpStatusCode statusCode)
        => (int)statusCode is >= 400 and <= 499;

    private static bool CheckIfServerError(this HttpStatusCode statusCode)
        => (int)statusCode is >= 500 and <= 599;
}
