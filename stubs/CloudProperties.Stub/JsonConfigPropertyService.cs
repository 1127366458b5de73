/*
 * Stand-in for the cloud property service behind IConfigPropertyService, which can't be had here.
 * It reads the property table from a JSON file: an array of rows { ProgramId, PropertyTypeId,
 * CustomerNo, Key, Value }, where CustomerNo is null for the program's own values.
 */
using System.Text.Json;
using DbPropertyToolbox.Extensions.Config;
using FluentResults;

namespace CloudProperties.Stub;

/// <summary>
/// Serves program and customer properties from a JSON property table.
/// </summary>
public class JsonConfigPropertyService : IConfigPropertyService
{
    private readonly string _tablePath;

    /// <summary>
    /// Creates the service over the property table at <paramref name="tablePath"/>.
    /// </summary>
    public JsonConfigPropertyService(string tablePath)
    {
        _tablePath = tablePath;
    }

    /// <inheritdoc />
    public async Task<Dictionary<string, string>> GetMergedConfig(string customerNo, int programId, int propertyTypeId)
    {
        var config = new Dictionary<string, string>();
        // Program rows come first, so a customer row for the same key overwrites them.
        foreach (var row in (await ReadRows(programId, propertyTypeId))
                     .Where(r => r.CustomerNo is null || r.CustomerNo == customerNo)
                     .OrderBy(r => r.CustomerNo is not null))
            config[row.Key] = row.Value;
        return config;
    }

    /// <inheritdoc />
    public async Task<Result<Dictionary<string, string>>> GetConfigFromProgram(int programId, int propertyTypeId)
    {
        try
        {
            return (await ReadRows(programId, propertyTypeId))
                .Where(r => r.CustomerNo is null)
                .ToDictionary(r => r.Key, r => r.Value);
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException or JsonException)
        {
            return Result.Fail($"Unable to read property table {_tablePath}: {e.Message}");
        }
    }

    private async Task<IEnumerable<PropertyRow>> ReadRows(int programId, int propertyTypeId)
    {
        await using var stream = File.OpenRead(_tablePath);
        var rows = await JsonSerializer.DeserializeAsync<List<PropertyRow>>(stream) ?? [];
        return rows.Where(r => r.ProgramId == programId && r.PropertyTypeId == propertyTypeId);
    }

    private sealed record PropertyRow(int ProgramId, int PropertyTypeId, string? CustomerNo, string Key, string Value);
}
