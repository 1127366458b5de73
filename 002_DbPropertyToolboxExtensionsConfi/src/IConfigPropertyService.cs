using System.Collections.Generic;
using System.Threading.Tasks;
using FluentResults;

namespace DbPropertyToolbox.Extensions.Config;

/// <summary>
/// Loads a program's key-value configuration from the property store.
/// </summary>
public interface IConfigPropertyService
{
    /// <summary>
    /// Gets the program's configuration with the customer's own values laid over it; the customer's value wins for
    /// the same key.
    /// </summary>
    Task<Dictionary<string, string>> GetMergedConfig(string customerNo, int programId, int propertyTypeId);

    /// <summary>
    /// Gets the program's own configuration, or a failed result when it can't be loaded.
    /// </summary>
    Task<Result<Dictionary<string, string>>> GetConfigFromProgram(int programId, int propertyTypeId);
}
