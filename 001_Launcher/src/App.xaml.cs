/*
 * Starts the launcher: builds its services through dependency injection, shows the main window and
 * replaces its loading message with the client version found in the module configuration.
 */
using System.IO;
using System.Windows;
using CloudProperties.Stub;
using DbPropertyToolbox.Extensions.Config;
using FensaRex.Client.Launcher.Presentation;
using FensaRex.Client.Launcher.Services.ClientBridge;
using FensaRex.Client.Launcher.Services.CloudConfig;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Serilog;

namespace FensaRex.Client.Launcher;

/// <summary>
/// The launcher application.
/// </summary>
public partial class App : Application
{
    private ServiceProvider? _services;

    /// <inheritdoc />
    protected override async void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        // The log file sits in the same application-data folder that ClientBridgeService reads from.
        var logPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Alvabex", "launcher.log");
        var fileLogger = new LoggerConfiguration().MinimumLevel.Debug().WriteTo.File(logPath).CreateLogger();

        _services = new ServiceCollection()
            .AddLogging(logging => logging.SetMinimumLevel(LogLevel.Debug).AddSerilog(fileLogger, dispose: true))
            .AddSingleton<AppState>()
            .AddSingleton<MainWindow>()
            .AddSingleton<ClientBridgeService>()
            .AddSingleton<ConfigReader>()
            .AddSingleton<ModuleConfigService>()
            .AddSingleton<IConfigPropertyService>(
                new JsonConfigPropertyService(Path.Combine(AppContext.BaseDirectory, "properties.json")))
            .BuildServiceProvider();

        var appState = _services.GetRequiredService<AppState>();
        _services.GetRequiredService<MainWindow>().Show();
        appState.LoadingMessage = "Loading module configuration...";

        var currentVersion = await _services.GetRequiredService<ModuleConfigService>().GetCurrentVersion();
        appState.LoadingMessage = currentVersion is null
            ? "No client version is configured"
            : $"Client version {currentVersion.Version} is available at {currentVersion.DownloadUrl}";
    }

    /// <inheritdoc />
    protected override void OnExit(ExitEventArgs e)
    {
        // Disposing the provider flushes and closes the log file.
        _services?.Dispose();
        base.OnExit(e);
    }
}
