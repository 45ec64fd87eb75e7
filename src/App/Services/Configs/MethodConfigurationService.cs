/*
 * Supplies the payment-service settings stored in method_config.xml. Load takes the config
 * returned by base.Load and repairs three fields from GetDefaultConfig: an empty Server, and a
 * LifePeriod or Currency of zero or less. This gives callers usable values even when those fields
 * are missing from the saved file.
 */
using System.Collections.Generic;
using Clients.Method.Models;
using LazyCache;
using Plugin.Sdk.Models;
using Plugin.Sdk.Services;
using Serilog;

namespace Plugin.App.Services.Configs
{
    public sealed class MethodConfigurationService : ConfigurationService<MethodConfig>
    {
        public MethodConfigurationService(GeneralTerminalInfo generalTerminal, IAppCache appCache, ILogger logger) 
            : base(generalTerminal, appCache, logger)
        {
        }

        protected override string ConfigFileName => "method_config.xml";

        /// <summary>
        /// Each fallback builds a new default object. Sector, Key, MtdRef and TablesMtdRef are
        /// never filled from defaults, so zero or empty values in those fields pass through
        /// unchanged.
        /// </summary>
        public override MethodConfig Load()
        {
            var config = base.Load();

            if (string.IsNullOrEmpty(config.Server))
            {
                config.Server = GetDefaultConfig().Server;
            }
            
            if (config.LifePeriod <= 0)
            {
                config.LifePeriod = GetDefaultConfig().LifePeriod;
            }
            
            if (config.Currency <= 0)
            {
                config.Currency = GetDefaultConfig().Currency;
            }

            return config;
        }

        protected override MethodConfig GetDefaultConfig()
        {
            return new MethodConfig
            {
                Server = "https://test.paygine.com",
                Currency = 643,
                Sector = 0,
                Key = string.Empty,
                LifePeriod = 480,
                MtdRef = string.Empty,
                TablesMtdRef = new Dictionary<System.Guid, string>()
            };
        }
    }
}
