/*
 * Chooses the dark or light WPF colour dictionary for the plugin from the DarkMode flag in the UI
 * config.
 */
using Plugin.App.Models;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.Services;


namespace Plugin.App.Services
{
    public class SimpleResourceService : ResourceService
    {
        private readonly ConfigurationService<UiConfig> _config;
        
        protected override string DarkThemeUri => "/Plugin;component/App/Wpf/Styles/Theme.Colors.Dark.xaml";

        protected override string LightThemeUri => "/Plugin;component/App/Wpf/Styles/Theme.Colors.Light.xaml";

        public SimpleResourceService(ConfigurationService<UiConfig> config)
        {
            _config = config;
            // _config is assigned before Load runs, so IsDarkTheme already has a config to read if
            // Load consults it.
            Load();
        }
        
        protected override bool IsDarkTheme => _config.Get().DarkMode;
    }
}
