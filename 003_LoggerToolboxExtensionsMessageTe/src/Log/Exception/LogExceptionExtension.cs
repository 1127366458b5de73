using LoggerToolbox.Extensions.MessageTemplates.Levels;
using LoggerToolbox.Extensions.Properties;
using Microsoft.Extensions.Logging;
using Serilog.Core;

namespace LoggerToolbox.Extensions.MessageTemplates.Log.Exception;

/// <summary>
///     This class contains the extension method to easily write exceptions
/// </summary>
/// <remarks>
///     Writing exceptions will as default use the Warning LogLevel
/// </remarks>
public static class LogExceptionExtension
{
    private static readonly Action<ILogger, string, string, System.Exception?> MessageError
        = LoggerMessage.Define<string, string>(LogLevel.Error, 0, "{Name} with message: {Message} was thrown");

    private static readonly Action<ILogger, string, string, System.Exception?> MessageWarning
        = LoggerMessage.Define<string, string>(LogLevel.Warning, 0, "{Name} with message: {Message} was thrown");

    private static readonly Action<ILogger, string, string, System.Exception?> MessageCritical
        = LoggerMessage.Define<string, string>(LogLevel.Critical, 0, "{Name} with message: {Message} was thrown");

    /// <summary>
    ///     Writes a log as a warning, containing all relevant exception information
    /// </summary>
    public static void LogException(this ILogger logger, System.Exception exception)
    {
        // The exception is passed as the exception argument as well as supplying Name and Message,
        // so sinks receive the stack trace alongside the templated text.
        MessageWarning(logger, exception.GetType().Name, exception.Message, exception);
    }

    /// <summary>
    ///     Writes a log with minimal level <paramref name="level"/>, containing all relevant exception information
    /// </summary>
    public static void LogException(this ILogger logger, MinWarningLevel level, System.Exception exception)
    {
        switch (level)
        {
            case MinWarningLevel.Warning:
                MessageWarning(logger, exception.GetType().Name, exception.Message, exception);
                break;
            case MinWarningLevel.Error:
                MessageError(logger, exception.GetType().Name, exception.Message, exception);
                break;
            case MinWarningLevel.Critical:
                MessageCritical(logger, exception.GetType().Name, exception.Message, exception);
                break;
            default:
                // Unknown levels throw without logging the original exception.
                throw new ArgumentOutOfRangeException(nameof(level), level, null);
        }
    }

    /// <summary>
    ///     Writes a log as warning, containing all relevant exception information
    /// </summary>
    /// <remarks>
    ///     Call method and set messageTemplate
    ///     <code>
    /// LogException(this , exception, "My custom exception warning: {OtherKeys} which I have provided", otherKeys);
    /// </code>
    /// </remarks>
    [MessageTemplateFormatMethod("messageTemplate")]
    public static void LogException(this ILogger logger, System.Exception exception, string messageTemplate,
        params object[] propertyValues)
    {
        // The doubled braces produce a literal {Name} placeholder, so the type name fills the
        // first slot and the caller's values follow in order.
        var message = $"{{Name}} was thrown: {messageTemplate}";
        // The type name is prepended to the caller's values to line up with {Name} at the start of
        // the template.
        logger.LogWarning(exception, message, new[] { exception.GetType().Name }.Concat(propertyValues).ToArray());
    }

    /// <summary>
    ///     Writes a log with minimal level <paramref name="level"/>, containing all relevant exception information
    /// </summary>
    /// <remarks>
    ///     Call method and set messageTemplate
    ///     <code>
    /// LogException(this , exception, "My custom exception warning: {OtherKeys} which I have provided", otherKeys);
    /// </code>
    /// </remarks>
    [MessageTemplateFormatMethod("messageTemplate")]
    public static void LogException(this ILogger logger, MinWarningLevel level, System.Exception exception,
        string messageTemplate,
        params object[] propertyValues)
    {
        switch (level)
        {
            case MinWarningLevel.Warning:
                // Replace substitutes the caller's template for {Message}, so its placeholders
                // follow {Name} and their values go after the type name.
                logger.LogWarning(exception, "{Name} was thrown: {Message}".Replace("{Message}", messageTemplate),
                    new[] { exception.GetType().Name }.Concat(propertyValues).ToArray());
                break;
            case MinWarningLevel.Error:
                logger.LogError(exception, "{Name} was thrown: {Message}".Replace("{Message}", messageTemplate),
                    new[] { exception.GetType().Name }.Concat(propertyValues).ToArray());
                break;
            case MinWarningLevel.Critical:
                logger.LogCritical(exception, "{Name} was thrown: {Message}".Replace("{Message}", messageTemplate),
                    new[] { exception.GetType().Name }.Concat(propertyValues).ToArray());
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(level), level, null);
        }
    }

    /// <summary>
    ///     Writes a log with minimal level critical, containing all relevant exception information
    ///     <para>
    ///         Depending on the <see cref="ILogger" /> implementation, it may be enriched with necessary context
    ///         information to map to the HTTP call.
    ///     </para>
    /// </summary>
    public static void LogUnhandledException(this ILogger logger, System.Exception exception)
    {
        // Push property so that this is flagged as unhandled
        using (logger.PushProperty("Unhandled", true))
        {
            // The Unhandled flag wraps only this Critical entry, and the entry carries the
            // exception for its stack trace.
            MessageCritical(logger, exception.GetType().Name, exception.Message, exception);
        }
    }
}
