/*
 * Keeps the plugin's interface settings in ui_config.xml through the shared configuration base
 * class. Its default configuration turns dark mode on.
 */
using LazyCache;
using Plugin.App.Models;
using Plugin.Sdk.Models;
using Plugin.Sdk.Services;
using Serilog;

namespace Plugin.App.Services.Configs
{
    public sealed class UiConfigurationService : ConfigurationService<UiConfig>
    {
        public UiConfigurationService(GeneralTerminalInfo generalTerminal, IAppCache appCache, ILogger logger) 
            : base(generalTerminal, appCache, logger)
        {
        }

        protected override string ConfigFileName => "ui_config.xml";

        /// <summary>
        /// SimpleResourceService reads DarkMode from this kind of config to choose between the dark
        /// and light theme dictionaries.
        /// </summary>
        protected override UiConfig GetDefaultConfig()
        {
            return new UiConfig
            {
                DarkMode = true
            };
        }
    }
}
