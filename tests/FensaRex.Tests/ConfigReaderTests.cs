/*
 * Checks ConfigReader's typed reads against one fixed dictionary. A missing key gives null and a
 * debug entry. A value that fails to parse gives null and an error entry flagged ApplicationError.
 * The FakeLogger keeps each entry, so the assertions can read its level, its text and its scope.
 */
using DbPropertyToolbox.Extensions.Config;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Testing;
using Xunit;

namespace FensaRex.Tests;

public class ConfigReaderTests
{
    private readonly FakeLogger<ConfigReader> _logger = new();
    private readonly ConfigReader _reader;

    /// <summary>
    /// Hosts holds empty pieces both between and after its entries, which GetList drops. Huge,
    /// 3000000000, is larger than int.MaxValue (2147483647), so it can't parse as an int. "yes" is
    /// not accepted as a bool.
    /// </summary>
    private readonly Dictionary<string, string> _config = new()
    {
        ["Name"] = "Launcher", ["Hosts"] = "a||b|", ["Enabled"] = " TRUE ", ["Off"] = "false", ["Flag"] = "yes",
        ["Count"] = "42", ["Huge"] = "3000000000"
    };

    public ConfigReaderTests()
    {
        _reader = new ConfigReader(_logger);
    }

    [Fact]
    public void GetString_ReturnsTheValueOrNullAndLogsTheMissingKey()
    {
        Assert.Equal("Launcher", _reader.GetString(_config, "Name"));

        Assert.Null(_reader.GetString(_config, "Missing"));
        // A missing key is only a debug entry, not an error.
        Assert.Equal(LogLevel.Debug, _logger.LatestRecord.Level);
        Assert.Equal("Failed to find config with key: Missing", _logger.LatestRecord.Message);
    }

    [Fact]
    public void GetList_SplitsAndDropsEmptyPieces()
    {
        Assert.Equal(["a", "b"], _reader.GetList(_config, "Hosts"));
        Assert.Equal(["a", "b|"], _reader.GetList(_config, "Hosts", "||"));
        Assert.Null(_reader.GetList(_config, "Missing"));
    }

    [Fact]
    public void GetBool_ParsesTrueAndFalseIgnoringCaseAndSpace()
    {
        Assert.True(_reader.GetBool(_config, "Enabled"));
        Assert.False(_reader.GetBool(_config, "Off"));
        Assert.Null(_reader.GetBool(_config, "Missing"));
    }

    [Fact]
    public void GetInt_ParsesTheValue()
    {
        Assert.Equal(42, _reader.GetInt(_config, "Count"));
        Assert.Null(_reader.GetInt(_config, "Missing"));
    }

    [Fact]
    public void ValueThatDoesNotParse_GivesNullAndIsLoggedAsApplicationError()
    {
        Assert.Null(_reader.GetBool(_config, "Flag"));
        AssertParseError("Unable to parse config value to bool. Key: Flag. Value: yes");

        Assert.Null(_reader.GetInt(_config, "Huge"));
        AssertParseError("Unable to parse config value to int. Key: Huge. Value: 3000000000");
    }

    private void AssertParseError(string message)
    {
        var record = _logger.LatestRecord;
        Assert.Equal(LogLevel.Error, record.Level);
        Assert.Equal(message, record.Message);
        // Flagged comes from LoggerToolboxTests and looks for a scope around the entry that holds
        // ApplicationError set to true.
        Assert.True(LoggerToolboxTests.Flagged(record, "ApplicationError"));
    }
}
