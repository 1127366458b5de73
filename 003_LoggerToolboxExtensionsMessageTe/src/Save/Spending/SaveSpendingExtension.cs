using LoggerToolbox.Extensions.Properties;
using Microsoft.Extensions.Logging;
using Serilog.Core;

namespace LoggerToolbox.Extensions.MessageTemplates.Save.Spending;

/// <summary>
///     This class contains the extension method to easily save spending data
/// </summary>
/// <remarks>
///     Saving spending data states that any saved information is flagged as usage data.
/// </remarks>
public static class SaveSpendingExtension
{
    /// <summary>
    ///     Write log as usage data
    /// </summary>
    [MessageTemplateFormatMethod("messageTemplate")]
    public static void LogUsage(this ILogger logger, string messageTemplate)
    {
        // Every overload logs at Information and goes through LogMessageAsUsage, so the Usage flag
        // is the only thing that separates these entries from plain information logs.
        logger.LogMessageAsUsage(() => logger.LogInformation(messageTemplate));
    }

    /// <summary>
    ///     Write log as usage data
    /// </summary>
    [MessageTemplateFormatMethod("messageTemplate")]
    public static void LogUsage<T>(this ILogger logger, string messageTemplate, T propertyValue)
    {
        logger.LogMessageAsUsage(() => logger.LogInformation(messageTemplate, propertyValue));
    }

    /// <summary>
    ///     Write log as usage data
    /// </summary>
    [MessageTemplateFormatMethod("messageTemplate")]
    public static void LogUsage<T0, T1>(this ILogger logger, string messageTemplate, T0 propertyValue0,
        T1 propertyValue1)
    {
        logger.LogMessageAsUsage(() =>
            logger.LogInformation(messageTemplate, propertyValue0, propertyValue1));
    }

    /// <summary>
    ///     Write log as usage data
    /// </summary>
    [MessageTemplateFormatMethod("messageTemplate")]
    public static void LogUsage<T0, T1, T2>(this ILogger logger, string messageTemplate, T0 propertyValue0,
        T1 propertyValue1, T2 propertyValue2)
    {
        logger.LogMessageAsUsage(() =>
            logger.LogInformation(messageTemplate, propertyValue0, propertyValue1, propertyValue2));
    }

    /// <summary>
    ///     Write log as usage data
    /// </summary>
    [MessageTemplateFormatMethod("messageTemplate")]
    public static void LogUsage(this ILogger logger, string messageTemplate, params object[] propertyValues)
    {
        // The array is passed on as the params argument, so its elements fill the template
        // placeholders in order rather than the array filling a single placeholder.
        logger.LogMessageAsUsage(() => logger.LogInformation(messageTemplate, propertyValues));
    }

    /// <summary>
    /// The property is pushed before the delegate runs and is disposed right after it, so only the
    /// entries written inside logAction carry Usage; anything logged later on the same logger does
    /// not.
    /// </summary>
    private static void LogMessageAsUsage(this ILogger logger, Action logAction)
    {
        // Push property so that this is flagged as usage
        using (logger.PushProperty("Usage", true))
        {
            logAction();
        }
    }
}
