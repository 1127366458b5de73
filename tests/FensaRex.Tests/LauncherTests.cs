/*
 * Drives ModuleConfigService, ClientBridgeService and AppState over files in a fresh temporary
 * folder. xUnit builds a new instance for each test, so each test gets its own folder and service.
 * CreateService writes the property table as JSON, and WriteCustomerNumber writes the
 * customer-number file. The assertions check which values win, what each getter falls back to and
 * how many ApplicationError entries are logged.
 */
using System.ComponentModel;
using System.Text.Json;
using CloudProperties.Stub;
using DbPropertyToolbox.Extensions.Config;
using FensaRex.Client.Launcher.Presentation;
using FensaRex.Client.Launcher.Services.ClientBridge;
using FensaRex.Client.Launcher.Services.CloudConfig;
using Microsoft.Extensions.Logging.Testing;
using Xunit;

namespace FensaRex.Tests;

/// <summary>
/// Runs the launcher's services as App joins them, with the user's application-data folder
/// (XDG_CONFIG_HOME on Linux) pointed at a temporary folder.
/// </summary>
public sealed class LauncherTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
    /// <summary>
    /// The previous value is kept so Dispose can put it back. The variable is process-wide, so
    /// leaving it set would move the application-data folder for anything run later.
    /// </summary>
    private readonly string? _configHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
    private readonly FakeLogger<ModuleConfigService> _logger = new();

    public LauncherTests()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _folder);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _configHome);
        Directory.Delete(_folder, true);
    }

    private void WriteCustomerNumber(string content)
    {
        // Alvabex/.CustomerNumber under the application-data folder is the file
        // ClientBridgeService reads the customer number from, as
        // ClientBridgeService_ReadsTheCustomerNumberFile shows.
        var directory = Directory.CreateDirectory(Path.Combine(_folder, "Alvabex"));
        File.WriteAllText(Path.Combine(directory.FullName, ".CustomerNumber"), content);
    }

    private ModuleConfigService CreateService(params (string? CustomerNo, string Key, string Value)[] rows)
    {
        var tablePath = Path.Combine(_folder, "properties.json");
        // With no rows no table is written, so File.OpenRead in JsonConfigPropertyService fails
        // with FileNotFoundException, which is an IOException. GetConfigFromProgram then returns a
        // failed result, and this is how FailedProgramLoad_GivesEachGetterItsLoggedFallback gets
        // its failed load.
        if (rows.Length > 0)
            File.WriteAllText(tablePath, JsonSerializer.Serialize(rows.Select(row =>
                new { ProgramId = 80002, PropertyTypeId = 77, row.CustomerNo, row.Key, row.Value })));

        return new ModuleConfigService(_logger, new JsonConfigPropertyService(tablePath),
            new ConfigReader(new FakeLogger<ConfigReader>()),
            new ClientBridgeService(new FakeLogger<ClientBridgeService>()));
    }

    /// <summary>
    /// Customer 10001 overrides the client version and the download link. The 20002 row must never
    /// reach customer 10001, because GetMergedConfig keeps only rows with no customer or the given
    /// one.
    /// </summary>
    private static readonly (string?, string, string)[] Table =
    [
        (null, "CurrentClientVersion", "3.1.0"),
        (null, "CurrentClientDownloadLink", "https://downloads.test/client/3.1.0.zip"),
        (null, "LocalInstallationsToKeep", "3"),
        (null, "SecondsToWaitForClientToStart", "0"),
        (null, "CertificateHash", "3F2A9C"),
        (null, "NewestLauncherVersion", "1.4"),
        (null, "LauncherDownloadPage", "https://downloads.test/launcher"),
        ("10001", "CurrentClientVersion", "3.2.0"),
        ("10001", "CurrentClientDownloadLink", "https://downloads.test/client/3.2.0.zip"),
        ("20002", "LocalInstallationsToKeep", "9")
    ];

    [Fact]
    public async Task WithCustomerNumber_CustomerValuesWinOverProgramValues()
    {
        WriteCustomerNumber("10001");
        var service = CreateService(Table);

        var current = await service.GetCurrentVersion();

        Assert.Equal(new Version(3, 2, 0), current!.Version);
        Assert.Equal("https://downloads.test/client/3.2.0.zip", current.DownloadUrl);
        // The result is 3, not 9: the 20002 row is filtered out, and 10001 has no row of its own
        // for this key.
        Assert.Equal(3, await service.GetLocalInstallationsToKeep());
    }

    [Fact]
    public async Task WithoutCustomerNumber_ProgramValuesAloneAreUsed()
    {
        // No customer-number file is written, so TryGetCustomerNo gives null and only program rows
        // apply.
        var service = CreateService(Table);

        var current = await service.GetCurrentVersion();

        Assert.Equal(new Version(3, 1, 0), current!.Version);
        Assert.Equal("https://downloads.test/client/3.1.0.zip", current.DownloadUrl);
        Assert.Equal(3, await service.GetLocalInstallationsToKeep());
        Assert.Equal(0, await service.GetSecondsToWaitForClientToStart());
        Assert.Equal("3F2A9C", await service.GetCertificateHash());
        Assert.Equal(new Version(1, 4), await service.GetNewestLauncherVersion());
        Assert.Equal("https://downloads.test/launcher", await service.GetLauncherDownloadPage());
        Assert.DoesNotContain(_logger.Collector.GetSnapshot(), r => LoggerToolboxTests.Flagged(r, "ApplicationError"));
    }

    [Fact]
    public async Task FailedProgramLoad_GivesEachGetterItsLoggedFallback()
    {
        // The count of 6 matches the six getters called. The fallbacks are null for the versions
        // and the page, int.MaxValue installations to keep, 2 seconds to wait and a freshly made
        // Guid as the certificate hash.
        var service = CreateService();

        Assert.Null(await service.GetCurrentVersion());
        Assert.Null(await service.GetNewestLauncherVersion());
        Assert.Null(await service.GetLauncherDownloadPage());
        Assert.Equal(int.MaxValue, await service.GetLocalInstallationsToKeep());
        Assert.Equal(2, await service.GetSecondsToWaitForClientToStart());
        Assert.True(Guid.TryParse(await service.GetCertificateHash(), out _));
        Assert.Equal(6, _logger.Collector.GetSnapshot().Count(r => LoggerToolboxTests.Flagged(r, "ApplicationError")));
    }

    [Fact]
    public async Task UnparsableVersionsAndRelativeDownloadPage_GiveNull()
    {
        // "latest" and "v1.4" don't parse as a Version, and "/download" is not an absolute
        // address, so each getter is expected to give null.
        var service = CreateService(
            (null, "CurrentClientVersion", "latest"),
            (null, "CurrentClientDownloadLink", "https://downloads.test/client.zip"),
            (null, "NewestLauncherVersion", "v1.4"),
            (null, "LauncherDownloadPage", "/download"));

        Assert.Null(await service.GetCurrentVersion());
        Assert.Null(await service.GetNewestLauncherVersion());
        Assert.Null(await service.GetLauncherDownloadPage());
    }

    [Fact]
    public void ClientBridgeService_ReadsTheCustomerNumberFile()
    {
        var bridge = new ClientBridgeService(new FakeLogger<ClientBridgeService>());
        Assert.Null(bridge.TryGetCustomerNo());

        // Whitespace-only content counts as no customer number.
        WriteCustomerNumber(" \n");
        Assert.Null(bridge.TryGetCustomerNo());

        WriteCustomerNumber("10001");
        Assert.Equal("10001", bridge.TryGetCustomerNo());
    }

    [Fact]
    public void AppState_NotifiesBindingsOfANewLoadingMessageOnly()
    {
        var state = new AppState();
        var changed = new List<string?>();
        state.PropertyChanged += (_, e) => changed.Add(e.PropertyName);

        state.LoadingMessage = "Loading";
        // The second assignment repeats the same value, so only one notification is expected.
        state.LoadingMessage = "Loading";

        Assert.Equal([nameof(AppState.LoadingMessage)], changed);
    }
}
