/*
 * Example: Serilog behind Microsoft.Extensions.Logging, ConfigReader reading a few keys, and one
 * entry written with each LoggerToolbox extension. Each console line shows the entry's level, its
 * text and its properties, among them the flag that an extension tags its entry with.
 */
using System.Net;
using DbPropertyToolbox.Extensions.Config;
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
using ModuleCallerToolbox.Entities.Models;
using Serilog;

// Serilog sits behind the Microsoft.Extensions.Logging factory, and dispose: true hands the
// Serilog logger to the factory, so the using declaration disposes both when the program ends.
// {Properties:j} prints each entry's properties as JSON, which is where a scope flag such as
// ApplicationError shows.
using var loggerFactory = LoggerFactory.Create(logging => logging
    .SetMinimumLevel(LogLevel.Debug)
    .AddSerilog(new LoggerConfiguration()
        .MinimumLevel.Debug()
        .WriteTo.Console(outputTemplate: "[{Level:u3}] {Message:lj} {Properties:j}{NewLine}{Exception}")
        .CreateLogger(), dispose: true));
var logger = loggerFactory.CreateLogger("Example");

// Each value exercises a case. Hosts has an empty piece between its two pipes, which GetList
// drops, so it prints alpha, beta, gamma. " TRUE " reads as True because GetBool ignores case and
// surrounding space. "three" fails to parse, so GetInt gives null and logs an error. Timeout is
// absent, so its read gives null with a debug entry.
var config = new Dictionary<string, string>
{
    ["Name"] = "Example", ["Hosts"] = "alpha|beta||gamma", ["Enabled"] = " TRUE ", ["Retries"] = "three"
};
var configReader = new ConfigReader(loggerFactory.CreateLogger<ConfigReader>());
Console.WriteLine($"Name: {configReader.GetString(config, "Name")}");
Console.WriteLine($"Hosts: {string.Join(", ", configReader.GetList(config, "Hosts"))}");
Console.WriteLine($"Enabled: {configReader.GetBool(config, "Enabled")}");
// A null int? would interpolate as an empty string, so ?? prints the word null instead.
Console.WriteLine($"Retries: {configReader.GetInt(config, "Retries")?.ToString() ?? "null"}");
Console.WriteLine($"Timeout: {configReader.GetInt(config, "Timeout")?.ToString() ?? "null"}");

logger.LogException(MinWarningLevel.Error, new InvalidOperationException("Queue is empty"));
logger.LogUnhandledException(new TimeoutException("Request timed out"));
// An invalid licence whose expiry is one day in the past is written as a warning saying it
// expired.
logger.LogLicenseCheck("10001", 80002, new LicenseResult { IsValid = false, Expire = DateTime.UtcNow.AddDays(-1) });
logger.LogOperation("Sync", OperationStatusType.Success);
// 404 falls in the 4xx range, which LogServiceRequest writes as information, while the 503
// response below is written as a warning.
logger.LogServiceRequest("GET", "/api/config", "client-1", HttpStatusCode.NotFound, TimeSpan.FromMilliseconds(12));
logger.LogServiceResponse("ConfigService", HttpStatusCode.ServiceUnavailable);
logger.LogFailedValidation(MinWarningLevel.Warning, "Customer {CustomerNumber} has no e-mail", "10001");
logger.SaveHistoricalData("Ticker {Ticker} closed at {Price}", "ABC", 12.5m);
logger.LogUsage("Report {Report} opened", "Spending");
// High has the value of Error, so this entry is written at error level and flagged
// ApplicationError.
logger.LogApplicationError(MinWarningLevel.High, "Config is missing {Key}", "CertificateHash");
