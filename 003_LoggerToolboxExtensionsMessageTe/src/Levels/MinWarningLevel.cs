namespace LoggerToolbox.Extensions.MessageTemplates.Levels;

/// <summary>
///     The lowest level a warning-or-worse entry is written at
/// </summary>
/// <remarks>
///     <see cref="High" /> and <see cref="Highest" /> are other names for <see cref="Error" /> and
///     <see cref="Critical" />, so every method that switches on the three writes them at those levels.
/// </remarks>
public enum MinWarningLevel
{
    /// <summary>Written as a warning</summary>
    Warning,

    /// <summary>Written as an error</summary>
    Error,

    /// <summary>Written as critical</summary>
    Critical,

    /// <summary>Same as <see cref="Error" /></summary>
    High = Error,

    /// <summary>Same as <see cref="Critical" /></summary>
    Highest = Critical
}
