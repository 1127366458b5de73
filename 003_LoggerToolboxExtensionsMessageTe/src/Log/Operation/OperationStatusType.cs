namespace LoggerToolbox.Extensions.MessageTemplates.Log.Operation;

/// <summary>
///     The outcome of an operation, as logged by <see cref="LogOperationExtension" />
/// </summary>
public enum OperationStatusType
{
    /// <summary>The operation succeeded and is written as information</summary>
    Success,

    /// <summary>The operation failed and is written as a warning</summary>
    Fail
}
