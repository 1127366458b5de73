using System.Net;
using System.Net.Http;
using Microsoft.Extensions.Logging;
using Serilog.Core;

namespace LoggerToolbox.Extensions.MessageTemplates.Log.ServiceInteraction;
using Exception = System.Exception;

/// <summary>
///     This class contains the extension method to log service response messages
/// </summary>
public static class LogServiceResponseExtension
{
    /// <summary>
    /// Every overload shares this template, so the first two arguments always fill Service and
    /// StatusCode in that order.
    /// </summary>
    private const string TypeServiceStatusCodeMessage = "{Service} responded with {StatusCode}.";

    /// <summary>
    /// Service is filled with the request URI, which is null when the response carries no
    /// RequestMessage.
    /// </summary>
    private static readonly Action<ILogger, Uri?, HttpStatusCode, Exception?> HttpResponseMessageStatusCode
        = LoggerMessage.Define<Uri?, HttpStatusCode>(LogLevel.Information, 0, TypeServiceStatusCodeMessage);

    private static readonly
        Action<ILogger, Uri?, HttpStatusCode, Exception?> HttpResponseMessageWarning
            = LoggerMessage.Define<Uri?, HttpStatusCode>(LogLevel.Warning, 0, TypeServiceStatusCodeMessage);

    private static readonly Action<ILogger, string, int, Exception?> TypeServiceStatusCode
        = LoggerMessage.Define<string, int>(LogLevel.Information, 0, TypeServiceStatusCodeMessage);

    private static readonly
        Action<ILogger, string, int, Exception?> TypeServiceStatusCodeWarning
            = LoggerMessage.Define<string, int>(LogLevel.Warning, 0, TypeServiceStatusCodeMessage);

    /// <summary>
    ///     Log service response.
    /// </summary>
    /// <remarks>
    ///     This will write a message to the logger.
    ///     The message has been optimized for logging the service response data so data query can be performed on message.
    ///     <para>
    ///         Statuscode is logged based on response combined with service type.
    ///         Incoming traffic will infer log type.
    ///         <br />
    ///         - If code is 200 OK type: Information, else Warning
    ///         <br />
    ///     </para>
    /// </remarks>
    public static void LogServiceResponse(this ILogger logger, HttpResponseMessage responseMessage)
    {
        // IsSuccessStatusCode is true only for 200–299, which matches the int overload's range
        // check. Every non-success code, including 3xx, is logged as a warning.
        if (responseMessage.IsSuccessStatusCode)
        {
            HttpResponseMessageStatusCode(logger, responseMessage.RequestMessage?.RequestUri,
                responseMessage.StatusCode,
                null);
            return;
        }

        HttpResponseMessageWarning(logger, responseMessage.RequestMessage?.RequestUri,
            responseMessage.StatusCode,
            null);
    }

    /// <summary>
    ///     Log service response.
    /// </summary>
    /// <remarks>
    ///     This will write a message to the logger.
    ///     The message has been optimized for logging the service response data so data query can be performed on message.
    ///     <para>
    ///         Statuscode is logged based on response combined with service type.
    ///         Incoming traffic will infer log type.
    ///         <br />
    ///         - If code is 200 OK type: Information, else Warning
    ///         <br />
    ///     </para>
    /// </remarks>
    public static void LogServiceResponse(this ILogger logger, string service, HttpStatusCode statusCode)
        => logger.LogServiceResponse(service, (int)statusCode);

    /// <summary>
    ///     Log service response.
    /// </summary>
    /// <remarks>
    ///     This will write a message to the logger.
    ///     The message has been optimized for logging the service response data so data query can be performed on message.
    ///     <para>
    ///         Statuscode is logged based on response combined with service type.
    ///         Incoming traffic will infer log type.
    ///         <br />
    ///         - If code is 200 OK type: Information, else Warning
    ///         <br />
    ///     </para>
    /// </remarks>
    public static void LogServiceResponse(this ILogger logger, string service, int statusCode)
    {
        // The range is inclusive, so 204 is Information while 199 and 300 are Warning.
        if (statusCode is >= 200 and <= 299)
        {
            TypeServiceStatusCode(logger, service, statusCode, null);
            return;
        }

        TypeServiceStatusCodeWarning(logger, service, statusCode, null);
    }

    /// <summary>
    ///     Log service response.
    /// </summary>
    /// <remarks>
    ///     This will write a message to the logger.
    ///     The message has been optimized for logging the service response data so data query can be performed on message.
    ///     <para>
    ///         Statuscode is logged based on response combined with service type.
    ///         Incoming traffic will infer log type.
    ///         <br />
    ///         - If code is 200 OK type: Information, else Warning
    ///         <br />
    ///     </para>
    ///     <para>
    ///         The log message contains additional template message.
    ///     </para>
    /// </remarks>
    [MessageTemplateFormatMethod("messageTemplate")]
    public static void LogServiceResponse(this ILogger logger, string service, int statusCode, string messageTemplate,
        params object[] propertyValues)
    {
        if (statusCode is >= 200 and <= 299)
        {
            // The caller's template is appended after the fixed text, so the caller's placeholders
            // come after Service and StatusCode. Their values are therefore concatenated after
            // those two values. For example, with a template of "{Id}" and 7 as the only extra
            // value, the values passed are service, statusCode and 7.
            logger.LogInformation(TypeServiceStatusCodeMessage + " Custom message: " + messageTemplate,
                new object[] { service, statusCode }.Concat(propertyValues).ToArray());
            return;
        }

        logger.LogWarning(TypeServiceStatusCodeMessage + " Custom message: " + messageTemplate,
            new object[] { service, statusCode }.Concat(propertyValues).ToArray());
    }

    /// <summary>
    ///     Log service response.
    /// </summary>
    /// <remarks>
    ///     This will write a message to the logger.
    ///     The message has been optimized for logging the service response data so data query can be performed on message.
    ///     <para>
    ///         Statuscode is logged based on response combined with service type.
    ///         Incoming traffic will infer log type.
    ///         <br />
    ///         - If code is 200 OK type: Information, else Warning
    ///         <br />
    ///     </para>
    ///     <para>
    ///         The log message contains additional template message.
    ///     </para>
    /// </remarks>
    [MessageTemplateFormatMethod("messageTemplate")]
    public static void LogServiceResponse(this ILogger logger, string service, HttpStatusCode statusCode,
        string messageTemplate,
        params object[] propertyValues)
        => logger.LogServiceResponse(service, (int)statusCode, messageTemplate, propertyValues);

    /// <summary>
    ///     Log service response.
    /// </summary>
    /// <remarks>
    ///     This will write a message to the logger.
    ///     The message has been optimized for logging the service response data so data query can be performed on message.
    ///     <para>
    ///         Statuscode is logged based on response combined with service type.
    ///         Incoming traffic will infer log type.
    ///         <br />
    ///         - If code is 200 OK type: Information, else Warning
    ///         <br />
    ///     </para>
    ///     <para>
    ///         The log message contains additional template message.
    ///     </para>
    /// </remarks>
    [MessageTemplateFormatMethod("messageTemplate")]
    public static void LogServiceResponse(this ILogger logger, HttpResponseMessage responseMessage,
        string messageTemplate,
        params object[] propertyValues)
    {
        if (responseMessage.IsSuccessStatusCode)
        {
            // Here the URI and the status enum take the first two slots, ahead of the caller's
            // values. The URI may be null.
            logger.LogInformation(TypeServiceStatusCodeMessage + " Custom message: " + messageTemplate,
                new object[] { responseMessage.RequestMessage?.RequestUri, responseMessage.StatusCode }
                    .Concat(propertyValues).ToArray());
            return;
        }

        logger.LogWarning(TypeServiceStatusCodeMessage + " Custom message: " + messageTemplate,
            new object[] { responseMessage.RequestMessage?.RequestUri, responseMessage.StatusCode }
                .Concat(propertyValues).ToArray());
    }
}
