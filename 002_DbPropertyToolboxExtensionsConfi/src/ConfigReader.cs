/*
 * Reads one key from a string dictionary as text, a list, a bool or an int. Every typed getter
 * goes through GetString, so a missing key is logged at debug level and gives null. A value that
 * is present but cannot be converted is logged as an application error and also gives null.
 */
using System;
using System.Collections.Generic;
using LoggerToolbox.Extensions.MessageTemplates.Levels;
using LoggerToolbox.Extensions.MessageTemplates.Log.Application.ApplicationError;
using Microsoft.Extensions.Logging;

namespace DbPropertyToolbox.Extensions.Config;

public class ConfigReader
{
    private readonly ILogger<ConfigReader> _logger;

    public ConfigReader(ILogger<ConfigReader> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Splits on the whole separator string and drops empty pieces, so "a||b|" gives ["a","b"]. A
    /// missing key gives null rather than an empty list.
    /// </summary>
    public IList<string> GetList(Dictionary<string, string> config, string key, string separator = "|")
    {
        var value = GetString(config, key);
        return value?.Split(separator, StringSplitOptions.RemoveEmptyEntries);
    }

    public bool? GetBool(Dictionary<string, string> config, string key)
    {
        var value = GetString(config, key)?.Trim();
        if (value == null)
            return null;
        
        // Matching ignores case after trimming, so " TRUE " gives true, while "1" or "yes" are
        // logged and give null.
        if (value.Equals("true", StringComparison.InvariantCultureIgnoreCase))
            return true;
        
        if (value.Equals("false", StringComparison.InvariantCultureIgnoreCase))
            return false;
        
        _logger.LogApplicationError(MinWarningLevel.Error, "Unable to parse config value to bool. Key: {Key}. Value: {Value}", key, value);
        return null;
    }

    public int? GetInt(Dictionary<string, string> config, string key)
    {
        var value = GetString(config, key);
        if (value == null)
            return null;

        // Values that overflow int, such as "3000000000", fail here and are logged.
        if (int.TryParse(value, out var intValue))
            return intValue;
        
        _logger.LogApplicationError(MinWarningLevel.Error, "Unable to parse config value to int. Key: {Key}. Value: {Value}", key, value);
        return null;
    }

    public string GetString(Dictionary<string, string> config, string key)
    {
        if (config.TryGetValue(key, out var value))
            return value;

        _logger.LogDebug("Failed to find config with key: {Key}", key);
        return null;
    }
}
