using System;
using System.Windows;

namespace Plugin.Sdk.Wpf.Services
{
    /// <summary>
    /// Тема оформления окон плагина
    /// </summary>
    public abstract class ResourceService
    {
        protected abstract string DarkThemeUri { get; }

        protected abstract string LightThemeUri { get; }

        protected abstract bool IsDarkTheme { get; }

        /// <summary>
        /// Словарь ресурсов выбранной темы
        /// </summary>
        public ResourceDictionary Theme { get; private set; }

        public void Load()
        {
            Theme = new ResourceDictionary { Source = new Uri(IsDarkTheme ? DarkThemeUri : LightThemeUri, UriKind.Relative) };
        }
    }
}
