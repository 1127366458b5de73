/*
 * Reads launcher and client settings from one key-value configuration that is loaded once per
 * instance and shared by every public getter. Each getter awaits the cached dictionary and looks
 * up its key through the config reader. A missing or malformed value is logged and turned into
 * null or a fixed fallback, so callers get no exception for bad configuration. Whether customer
 * settings are merged in is decided on the first load only.
 */
using DbPropertyToolbox.Extensions.Config;
using LoggerToolbox.Extensions.MessageTemplates.Levels;
using LoggerToolbox.Extensions.MessageTemplates.Log.Application.ApplicationError;
using Microsoft.Extensions.Logging;
using FensaRex.Client.Launcher.Services.ClientBridge;

namespace FensaRex.Client.Launcher.Services.CloudConfig;

public class ModuleConfigService
{
    private readonly ILogger<ModuleConfigService> _logger;
    private readonly IConfigPropertyService _configPropertyService;
    private readonly ConfigReader _configReader;
    private readonly ClientBridgeService _bridgeService;

    /// <summary>
    /// Passed together with the fixed program id on both load paths in GetConfig.
    /// </summary>
    private const int _propertyTypeId = 77;
    private const string _clientVersionKey = "CurrentClientVersion";
    private const string _clientDownloadLinkKey = "CurrentClientDownloadLink";
    private const string _clientVersionsToKeepInstalledKey = "LocalInstallationsToKeep";
    private const string _secondsToWaitForClientToStartKey = "SecondsToWaitForClientToStart";
    private const string _certificateHashKey = "CertificateHash";
    private const string _newestLauncherVersionKey = "NewestLauncherVersion";
    private const string _launcherDownloadPageKey = "LauncherDownloadPage";

    /// <summary>
    /// Set by the first GetConfig call, including an empty dictionary after a failed load, so later
    /// lookups reuse it and never reload.
    /// </summary>
    private Dictionary<string, string>? _config;

    public ModuleConfigService(
        ILogger<ModuleConfigService> logger,
        IConfigPropertyService configPropertyService,
        ConfigReader configReader,
        ClientBridgeService bridgeService
    )
    {
        _logger = logger;
        _configPropertyService = configPropertyService;
        _configReader = configReader;
        _bridgeService = bridgeService;
    }

    public async Task<string?> GetLauncherDownloadPage()
    {
        var config = await GetConfig();

        var configLauncherDownloadPage = _configReader.GetString(config, _launcherDownloadPageKey);

        // Empty or whitespace counts as missing here, not only null.
        if (string.IsNullOrWhiteSpace(configLauncherDownloadPage))
        {
            _logger.LogApplicationError(
                MinWarningLevel.Highest,
                "Config is missing configuration for launcher download page"
            );
            return null;
        }

        // Only absolute URLs pass, so a relative path such as "/download" is rejected and null
        // returned.
        if (!Uri.IsWellFormedUriString(configLauncherDownloadPage, UriKind.Absolute))
        {
            _logger.LogApplicationError(
                MinWarningLevel.Highest,
                "Launcher download page is not a valid url"
            );
            return null;
        }

        return configLauncherDownloadPage;
    }

    public async Task<Version?> GetNewestLauncherVersion()
    {
        var config = await GetConfig();

        var configNewestLauncherVersion = _configReader.GetString(
            config,
            _newestLauncherVersionKey
        );

        // Only null counts as missing here. An empty string goes on to TryParse, fails there and
        // is logged as unparsable.
        if (configNewestLauncherVersion is null)
        {
            _logger.LogApplicationError(
                MinWarningLevel.High,
                "Config is missing configuration for newest launcher version"
            );
            return null;
        }

        // TryParse needs two to four numeric parts, so "1.4" parses while "1" or "v1.4" returns
        // null.
        if (!Version.TryParse(configNewestLauncherVersion, out Version? newestLauncherVersion))
        {
            _logger.LogApplicationError(
                MinWarningLevel.High,
                "Failed to parse newest launcher version from {VersionString}",
                configNewestLauncherVersion
            );
            return null;
        }

        return newestLauncherVersion;
    }

    public async Task<int> GetLocalInstallationsToKeep()
    {
        var config = await GetConfig();

        var configAmountOfClientVersionsToKeepInstalled = _configReader.GetInt(
            config,
            _clientVersionsToKeepInstalledKey
        );

        if (!configAmountOfClientVersionsToKeepInstalled.HasValue)
        {
            _logger.LogApplicationError(
                MinWarningLevel.High,
                "Config is missing configuration for amount of client versions to keep installed. Will keep all"
            );
            // With int.MaxValue as the count to keep, no realistic number of installations exceeds
            // it. A configured value is passed through as is.
            return int.MaxValue;
        }

        return configAmountOfClientVersionsToKeepInstalled.Value;
    }

    public async Task<string> GetCertificateHash()
    {
        var config = await GetConfig();
        var certificateHash = _configReader.GetString(config, _certificateHashKey);

        if (string.IsNullOrWhiteSpace(certificateHash))
        {
            _logger.LogApplicationError(
                MinWarningLevel.Highest,
                "Failed to load certificate hash. Will validate against random guid, to force validation to fail"
            );

            // A fresh random GUID string is returned on each call, so a comparison with a real
            // certificate hash does not match, instead of running against an empty value.
            return Guid.NewGuid().ToString();
        }

        return certificateHash;
    }

    public async Task<int> GetSecondsToWaitForClientToStart()
    {
        var config = await GetConfig();
        var secondsToWaitForClientToStart = _configReader.GetInt(
            config,
            _secondsToWaitForClientToStartKey
        );

        if (!secondsToWaitForClientToStart.HasValue)
        {
            _logger.LogApplicationError(
                MinWarningLevel.High,
                "Config is missing configuration for seconds to wait for client to launch. Will use 2 seconds."
            );

            // Used only when the key is absent. A configured value such as 0 is returned as is.
            return 2;
        }

        return secondsToWaitForClientToStart.Value;
    }

    public async Task<VersionInfoModel?> GetCurrentVersion()
    {
        var config = await GetConfig();

        var currentVersion = _configReader.GetString(config, _clientVersionKey);
        var currentDownloadLink = _configReader.GetString(config, _clientDownloadLinkKey);

        // Both values are needed to build the model, so if either one is missing the result is
        // null.
        if (currentVersion is null || currentDownloadLink is null)
        {
            _logger.LogApplicationError(
                MinWarningLevel.Highest,
                "Config is missing required configuration in order to download newest version"
            );
            return null;
        }

        if (!Version.TryParse(currentVersion, out Version? version))
        {
            _logger.LogApplicationError(
                MinWarningLevel.Highest,
                "Unable to parse newest client version: {VersionString}",
                currentVersion
            );
            return null;
        }

        // The download link is passed on as text. Unlike the launcher download page, it is not
        // checked as a URL.
        return new VersionInfoModel { Version = version, DownloadUrl = currentDownloadLink };
    }

    private async Task<Dictionary<string, string>> GetConfig()
    {
        if (_config is not null)
            return _config;

        var customerNo = _bridgeService.TryGetCustomerNo();
        // With a customer number, the merged dictionary is stored exactly as it is returned.
        if (customerNo is not null)
        {
            _logger.LogDebug(
                "Loading merged config from customer number {CustomerNumber}",
                customerNo
            );
            _config = await _configPropertyService.GetMergedConfig(
                customerNo,
                80002,
                _propertyTypeId
            );
        }
        else
        {
            _logger.LogDebug(
                "Loading config from program only, as customer number was not found"
            );
            var programConfigResult = await _configPropertyService.GetConfigFromProgram(
                80002,
                _propertyTypeId
            );

            // A failed program-only load becomes an empty dictionary. Every getter then falls back
            // to its logged default or null instead of throwing.
            _config = programConfigResult.IsSuccess
                ? programConfigResult.Value
                : new Dictionary<string, string>();
        }

        return _config;
    }
}

/// <summary>
/// Pairs a parsed client version with its download link. GetCurrentVersion creates one only when
/// both values are present and the version parses.
/// </summary>
public class VersionInfoModel
{
    public required Version Version { get; set; }
    public required string DownloadUrl { get; set; }
}
