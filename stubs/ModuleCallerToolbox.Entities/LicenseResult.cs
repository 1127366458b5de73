/*
 * Stand-in for the outside ModuleCallerToolbox.Entities package, which no registry serves: only the
 * members that LogLicenseCheck reads. It holds a licence check's result; it checks no licence.
 */
namespace ModuleCallerToolbox.Entities.Models;

/// <summary>
/// The result of a license check.
/// </summary>
public class LicenseResult
{
    /// <summary>
    /// Whether the license is valid.
    /// </summary>
    public bool IsValid { get; set; }

    /// <summary>
    /// When the license expires, in UTC.
    /// </summary>
    public DateTime Expire { get; set; }
}

/// <summary>
/// The result of a V4 license check.
/// </summary>
public class LicenseResultV4
{
    /// <inheritdoc cref="LicenseResult.IsValid"/>
    public bool IsValid { get; set; }

    /// <inheritdoc cref="LicenseResult.Expire"/>
    public DateTime Expire { get; set; }
}
