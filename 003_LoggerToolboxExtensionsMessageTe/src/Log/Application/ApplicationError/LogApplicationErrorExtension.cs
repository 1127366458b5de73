using LoggerToolbox.Extensions.MessageTemplates.Levels;
using LoggerToolbox.Extensions.Properties;
using Microsoft.Extensions.Logging;
using Serilog.Core;

namespace LoggerToolbox.Extensions.MessageTemplates.Log.Application.ApplicationError;

/// <summary>
///     This class contains the extension method to log errors in the application itself, such as bad configuration
/// </summary>
public static class LogApplicationErrorExtension
{
    /// <summary>
    ///     Writes a log as an application error, with the given level.
    ///     The log will be tagged, so it can be filtered later on
    /// </summary>
    [MessageTemplateFormatMethod("messageTemplate")]
    public static void LogApplicationError(this ILogger logger, MinWarningLevel level, string messageTemplate,
        params object[] propertyValues)
    {
        using (logger.PushProperty("ApplicationError", true))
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
                    throw new ArgumentOutOfRangeException(nameof(level), level, null);
            }
        }
    }
}
