using LoggerToolbox.Extensions.Properties;
using Microsoft.Extensions.Logging;
using Serilog.Core;

namespace LoggerToolbox.Extensions.MessageTemplates.Save.HistoricalData;

/// <summary>
///     This class contains the extension method to easily save historical data
/// </summary>
/// <remarks>
///     Saving historical data states that any saved information will eventually used by future maintainers of this
///     application which needs historical information on what happened in the past, mapped to some flow.
///     <para>
///         Moving forward, this historical data extension is currently used with historical ticker data syncing.
///     </para>
/// </remarks>
public static class SaveHistoricalDataExtension
{
    /// <summary>
    ///     Write log as historical data
    /// </summary>
    [MessageTemplateFormatMethod("messageTemplate")]
    public static void SaveHistoricalData(this ILogger logger, string messageTemplate)
    {
        // Historical entries are always written at Information; a sink filtering below that level
        // would drop them even though they carry the Historical flag.
        logger.LogMessageAsHistorical(() => logger.LogInformation(messageTemplate));
    }

    /// <summary>
    ///     Write log as historical data
    /// </summary>
    [MessageTemplateFormatMethod("messageTemplate")]
    public static void SaveHistoricalData<T>(this ILogger logger, string messageTemplate, T propertyValue)
    {
        logger.LogMessageAsHistorical(() => logger.LogInformation(messageTemplate, propertyValue));
    }

    /// <summary>
    ///     Write log as historical data
    /// </summary>
    [MessageTemplateFormatMethod("messageTemplate")]
    public static void SaveHistoricalData<T0, T1>(this ILogger logger, string messageTemplate, T0 propertyValue0,
        T1 propertyValue1)
    {
        logger.LogMessageAsHistorical(() =>
            logger.LogInformation(messageTemplate, propertyValue0, propertyValue1));
    }

    /// <summary>
    ///     Write log as historical data
    /// </summary>
    [MessageTemplateFormatMethod("messageTemplate")]
    public static void SaveHistoricalData<T0, T1, T2>(this ILogger logger, string messageTemplate, T0 propertyValue0,
        T1 propertyValue1, T2 propertyValue2)
    {
        logger.LogMessageAsHistorical(() =>
            logger.LogInformation(messageTemplate, propertyValue0, propertyValue1, propertyValue2));
    }

    /// <summary>
    ///     Write log as historical data
    /// </summary>
    [MessageTemplateFormatMethod("messageTemplate")]
    public static void SaveHistoricalData(this ILogger logger, string messageTemplate, params object[] propertyValues)
    {
        // The array is forwarded as the params argument, so its elements map to the placeholders
        // one by one.
        logger.LogMessageAsHistorical(() => logger.LogInformation(messageTemplate, propertyValues));
    }

    /// <summary>
    /// The Historical property lives only for the duration of logAction, so nested or later log
    /// calls outside the delegate are not tagged.
    /// </summary>
    private static void LogMessageAsHistorical(this ILogger logger, Action logAction)
    {
        // Push property so that this is flagged as historical data
        using (logger.PushProperty("Historical", true))
        {
            logAction();
        }
    }
}
