/*
 * Reads a customer number from a fixed file under the user's application data folder, returning
 * null when none is usable and logging each outcome at debug level.
 */
using System;
using System.IO;
using Microsoft.Extensions.Logging;

namespace FensaRex.Client.Launcher.Services.ClientBridge
{
    public class ClientBridgeService
    {
        private readonly ILogger<ClientBridgeService> _logger;
        public ClientBridgeService(ILogger<ClientBridgeService> logger)
        {
            _logger = logger;
        }

        public string? TryGetCustomerNo()
        {
            var appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            var filePath = Path.Combine(appDataPath, "Alvabex", ".CustomerNumber");

            if (!File.Exists(filePath))
            {
                _logger.LogDebug("Customer number file does not exist");
                return null;
            }

            // Content is returned untrimmed, so "123\n" keeps its newline; read errors are not
            // caught here and reach the caller.
            var customerNumber = File.ReadAllText(filePath);
            // Whitespace-only content counts as no customer number.
            if (string.IsNullOrWhiteSpace(customerNumber))
            {
                _logger.LogDebug("Customer number file is empty");
                return null;
            }

            _logger.LogDebug("Found customer number in file: {CustomerNumber}", customerNumber);

            return customerNumber;
        }
    }
}
