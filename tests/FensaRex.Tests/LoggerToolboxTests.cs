/*
 * Checks each LoggerToolbox extension's level, rendered text and scope flag through one
 * FakeLogger. AssertEntry demands exactly one entry since the last clear and then clears the
 * collector, so each call in a test is checked on its own. Flagged finds a flag by looking for a
 * scope that holds that key set to true, which is the scope PushProperty opens.
 */
using System.Net;
using LoggerToolbox.Extensions.MessageTemplates.Levels;
using LoggerToolbox.Extensions.MessageTemplates.Log.Application.ApplicationError;
using LoggerToolbox.Extensions.MessageTemplates.Log.Exception;
using LoggerToolbox.Extensions.MessageTemplates.Log.LicenseCheck;
using LoggerToolbox.Extensions.MessageTemplates.Log.Operation;
using LoggerToolbox.Extensions.MessageTemplates.Log.ServiceInteraction;
using LoggerToolbox.Extensions.MessageTemplates.Log.Validation;
using LoggerToolbox.Extensions.MessageTemplates.Save.HistoricalData;
using LoggerToolbox.Extensions.MessageTemplates.Save.Spending;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Testing;
using ModuleCallerToolbox.Entities.Models;
using Xunit;

namespace FensaRex.Tests;

public class LoggerToolboxTests
{
    private readonly FakeLogger _logger = new();

    /// <summary>
    /// Whether the entry was written inside a scope that carries <paramref name="property"/> = true.
    /// </summary>
    internal static bool Flagged(FakeLogRecord record, string property) => record.Scopes
        .OfType<IEnumerable<KeyValuePair<string, object>>>()
        .Any(scope => scope.Any(pair => pair.Key == property && pair.Value is true));

    private void AssertEntry(LogLevel level, string message, string? flag = null)
    {
        var record = Assert.Single(_logger.Collector.GetSnapshot());
        Assert.Equal(level, record.Level);
        Assert.Equal(message, record.Message);
        if (flag is not null)
            Assert.True(Flagged(record, flag));
        // Clearing lets the next AssertEntry in the same test use Assert.Single again.
        _logger.Collector.Clear();
    }

    [Fact]
    public void LogException_WritesTypeAndMessageAtTheLevel()
    {
        var exception = new InvalidOperationException("Queue is empty");

        // Without a level the entry is written as a warning.
        _logger.LogException(exception);
        AssertEntry(LogLevel.Warning, "InvalidOperationException with message: Queue is empty was thrown");

        // Given a template, the text becomes the type name, then "was thrown: ", then the rendered
        // template, and the exception object itself is attached to the record.
        _logger.LogException(MinWarningLevel.Critical, exception, "Order {OrderId} of {Count}", 7, 2);
        Assert.Same(exception, _logger.LatestRecord.Exception);
        AssertEntry(LogLevel.Critical, "InvalidOperationException was thrown: Order 7 of 2");
    }

    [Fact]
    public void LogUnhandledException_IsCriticalAndFlaggedUnhandled()
    {
        _logger.LogUnhandledException(new TimeoutException("Request timed out"));

        AssertEntry(LogLevel.Critical, "TimeoutException with message: Request timed out was thrown", "Unhandled");
    }

    [Fact]
    public void UnknownLevel_ThrowsAndWritesNothing()
    {
        // 7 matches no member, since Warning, Error and Critical are 0, 1 and 2. Each switch
        // reaches its default and throws before writing, and in LogApplicationError the using
        // still disposes the pushed scope.
        var level = (MinWarningLevel)7;

        Assert.Throws<ArgumentOutOfRangeException>(() => _logger.LogException(level, new Exception()));
        Assert.Throws<ArgumentOutOfRangeException>(() => _logger.LogFailedValidation(level, "Invalid"));
        Assert.Throws<ArgumentOutOfRangeException>(() => _logger.LogApplicationError(level, "Broken"));
        Assert.Empty(_logger.Collector.GetSnapshot());
    }

    /// <summary>
    /// The level follows validity alone, and the wording then follows expiry. Valid says "expires
    /// on", invalid and past says "expired on", and invalid and future says only "was False". ".+"
    /// stands for the date, which moves with UtcNow.
    /// </summary>
    [Theory]
    [InlineData(true, 1, LogLevel.Information, "was True and expires on .+")]
    [InlineData(false, -1, LogLevel.Warning, "was False and expired on .+")]
    [InlineData(false, 1, LogLevel.Warning, "was False")]
    public void LogLicenseCheck_LevelFollowsValidityThenExpiry(bool isValid, int days, LogLevel level, string text)
    {
        var license = new LicenseResult { IsValid = isValid, Expire = DateTime.UtcNow.AddDays(days) };

        _logger.LogLicenseCheck("10001", 80002, license);

        Assert.Equal(level, _logger.LatestRecord.Level);
        // The anchors make the third case prove that nothing follows "was False".
        Assert.Matches($"^License check for 10001 for 80002 {text}$", _logger.LatestRecord.Message);
    }

    [Fact]
    public void LogOperation_IsInformationOnSuccessAndWarningOnFail()
    {
        _logger.LogOperation("Sync", OperationStatusType.Success);
        AssertEntry(LogLevel.Information, "Sync ran with Success");

        // A template on the call adds "and exited with" and the rendered text.
        _logger.LogOperation("Sync", OperationStatusType.Fail, "{Left} rows left", 3);
        AssertEntry(LogLevel.Warning, "Sync ran with Fail and exited with 3 rows left");
    }

    /// <summary>
    /// 404 is in the 4xx range and gives information, 503 is in the 5xx range and gives a warning,
    /// and 302 is in the 3xx range and gives debug. 1.5 seconds is written as 1500 ms.
    /// </summary>
    [Theory]
    [InlineData(HttpStatusCode.NotFound, LogLevel.Information)]
    [InlineData(HttpStatusCode.ServiceUnavailable, LogLevel.Warning)]
    [InlineData(HttpStatusCode.Found, LogLevel.Debug)]
    public void LogServiceRequest_LevelFollowsStatusRange(HttpStatusCode status, LogLevel level)
    {
        _logger.LogServiceRequest("GET", "/api/config", "client-1", status, TimeSpan.FromSeconds(1.5));

        AssertEntry(level,
            $"Received GET request on /api/config from client-1, responded with {status}. Request took 1500 ms");
    }

    /// <summary>
    /// 204 is 2xx and gives information, while 300 is already a warning. The HttpResponseMessage
    /// overload is expected to pick the same level.
    /// </summary>
    [Theory]
    [InlineData(204, LogLevel.Information)]
    [InlineData(300, LogLevel.Warning)]
    public void LogServiceResponse_IsInformationOnlyFor2xx(int status, LogLevel level)
    {
        _logger.LogServiceResponse("Config", status, "Id {Id}", 7);
        AssertEntry(level, $"Config responded with {status}. Custom message: Id 7");

        _logger.LogServiceResponse(new HttpResponseMessage((HttpStatusCode)status));
        Assert.Equal(level, _logger.LatestRecord.Level);
    }

    [Fact]
    public void LogFailedValidation_WritesAtTheLevelFlaggedFailedValidation()
    {
        _logger.LogFailedValidation(MinWarningLevel.Error, "Customer {CustomerNumber} has no e-mail", "10001");

        AssertEntry(LogLevel.Error, "Customer 10001 has no e-mail", "FailedValidation");
    }

    [Fact]
    public void LogApplicationError_WritesHighAsErrorAndHighestAsCritical()
    {
        _logger.LogApplicationError(MinWarningLevel.High, "Config is missing {Key}", "CertificateHash");
        AssertEntry(LogLevel.Error, "Config is missing CertificateHash", "ApplicationError");

        _logger.LogApplicationError(MinWarningLevel.Highest, "Broken");
        AssertEntry(LogLevel.Critical, "Broken", "ApplicationError");
    }

    [Fact]
    public void SaveHistoricalData_FlagsOnlyItsOwnEntry()
    {
        _logger.SaveHistoricalData("Ticker {Ticker} closed at {Price}", "ABC", 12);
        AssertEntry(LogLevel.Information, "Ticker ABC closed at 12", "Historical");

        // The Historical scope ends with SaveHistoricalData's call, so a plain entry written
        // afterwards carries no flag.
        _logger.LogInformation("Later");
        Assert.False(Flagged(_logger.LatestRecord, "Historical"));
    }

    [Fact]
    public void LogUsage_IsInformationFlaggedUsage()
    {
        // An explicit object[] is passed as the params array itself, so its two items fill the two
        // placeholders.
        _logger.LogUsage("Report {Report} opened by {User}", new object[] { "Spending", "ann" });

        AssertEntry(LogLevel.Information, "Report Spending opened by ann", "Usage");
    }
}
