using ModuleCallerToolbox.Entities.Models;
using Microsoft.Extensions.Logging;

namespace LoggerToolbox.Extensions.MessageTemplates.Log.LicenseCheck;
using Exception = System.Exception;

/// <summary>
///     This class contains the extension method to log license checks
/// </summary>
/// <remarks>
///     A license check entail checking and validating an applications license and/or trail period
/// </remarks>
public static class LogLicenseCheckExtensions
{
    /// <summary>
    /// Placeholder order is CustomerNumber, ProgramCode, IsValid and then ExpirationDate, and it
    /// must match the generic argument order of each Define.
    /// </summary>
    private const string BaseString = "License check for {CustomerNumber} for {ProgramCode} was {IsValid}";
    private const string ExpirationDate = " and expires on {ExpirationDate}";
    private const string ExpiredDate = " and expired on {ExpirationDate}";

    private static readonly Action<ILogger, string, int, bool, DateTime, Exception?> Valid
        = LoggerMessage.Define<string, int, bool, DateTime>(LogLevel.Information, 0,
            $"{BaseString}{ExpirationDate}");

    /// <summary>
    /// The invalid-but-unexpired message omits the expiration date, so this delegate takes one
    /// fewer argument.
    /// </summary>
    private static readonly Action<ILogger, string, int, bool, Exception?> InvalidWarning
        = LoggerMessage.Define<string, int, bool>(LogLevel.Warning, 0, BaseString);

    private static readonly Action<ILogger, string, int, bool, DateTime, Exception?> ExpiredWarning
        = LoggerMessage.Define<string, int, bool, DateTime>(LogLevel.Warning, 0, $"{BaseString}{ExpiredDate}");

    /// <summary>
    ///     Logs result of a V4 license check
    /// </summary>
    public static void LogLicenseCheck(this ILogger logger, string customerNumber, int programCode,
        LicenseResultV4 licenseResult)
    {
        LogLicenseCheckInternal(logger, customerNumber, programCode, licenseResult.IsValid, licenseResult.Expire);
    }

    /// <summary>
    ///     Logs result of a license check
    /// </summary>
    /// <remarks>
    ///     This will write a message to the logger.
    ///     The message has been optimized for logging the licence check data so data query can be performed on message
    ///     <para>
    ///         Infer log type based on license validity and expire period
    ///         <br />
    ///         - If license is valid then Information
    ///         <br />
    ///         - If license is invalid then Warning
    ///         <br />
    ///         - If license is expired then Warning
    ///     </para>
    /// </remarks>
    public static void LogLicenseCheck(this ILogger logger, string customerNumber, int programCode,
        LicenseResult licenseResult)
    {
        LogLicenseCheckInternal(logger, customerNumber, programCode, licenseResult.IsValid, licenseResult.Expire);
    }

    private static void LogLicenseCheckInternal(ILogger logger, string customerNumber, int programCode, bool isValid,
        DateTime expire)
    {
        // Validity is checked first, so a license flagged as valid is logged at Information with
        // its date, even if that date is already past.
        if (isValid)
        {
            Valid(logger, customerNumber, programCode, true, expire, null);
            return;
        }

        // The comparison uses UtcNow, so expire is treated as UTC. A local or unspecified DateTime
        // shifts the cutoff by the UTC offset.
        if (expire < DateTime.UtcNow)
        {
            ExpiredWarning(logger, customerNumber, programCode, false, expire, null);
            return;
        }

        // This branch is reached only when the license is invalid and expire is now or in the
        // future.
        InvalidWarning(logger, customerNumber, programCode, false, null);
    }
}
