using LoggerToolbox.Extensions.MessageTemplates.Levels;
using LoggerToolbox.Extensions.Properties;
using Microsoft.Extensions.Logging;
using Serilog.Core;

namespace LoggerToolbox.Extensions.MessageTemplates.Log.Validation;

/// <summary>
///     This class contains the extension method to log failures in different domain specific authentication step
///     callbacks
/// </summary>
/// <remarks>
///     Logging validation failures state that an defined error condition occurred once authenticating identities,
///     but they will not throw exceptions.
///     All exceptions that throws are caught when the authentication implementation is executed against more than one
///     step
/// </remarks>
public static class LogFailedValidationExtension
{
    /// <summary>
    ///     Writes a log as a validation failure, with the given level.
    ///     The log will be tagged, so it can be filtered later on
    /// </summary>
    [MessageTemplateFormatMethod("messageTemplate")]
    public static void LogFailedValidation(this ILogger logger, MinWarningLevel level, string messageTemplate,
        params object[] propertyValues)
    {
        // The FailedValidation flag wraps the whole switch, so every branch is tagged, and the
        // scope is also disposed when the default case throws.
        using (logger.PushProperty("FailedValidation", true))
        {
            switch (level)
            {
                case MinWarningLevel.Warning:
                    logger.LogWarning(messageTemplate, propertyValues);
                    break;
                case MinWarningLevel.Error:
                    logger.LogError(messageTemplate, propertyValues);
                    break;
                case MinWarningLevel.Critical:
                    logger.LogCritical(messageTemplate, propertyValues);
                    break;
                default:
                    // A MinWarningLevel value outside the three handled members throws instead of
                    // being logged at some fallback level, and nothing is written in that case.
                    throw new ArgumentOutOfRangeException(nameof(level), level, null);
            }
        }
    }
}
