using Microsoft.Extensions.Logging;

namespace LoggerToolbox.Extensions.Properties;

/// <summary>
///     This class contains the extension method to flag log entries with a property
/// </summary>
public static class PushPropertyExtension
{
    /// <summary>
    ///     Adds the property <paramref name="name" /> = <paramref name="value" /> to every entry written until the
    ///     returned scope is disposed
    /// </summary>
    public static IDisposable? PushProperty(this ILogger logger, string name, object value)
        => logger.BeginScope(new Dictionary<string, object> { [name] = value });
}
