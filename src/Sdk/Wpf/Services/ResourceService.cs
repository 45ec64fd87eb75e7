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
        /// Поле типа object: без него класс не загрузить там, где нет WPF (Mono)
        /// </summary>
        private object _theme;

        /// <summary>
        /// Словарь ресурсов выбранной темы
        /// </summary>
        public ResourceDictionary Theme => (ResourceDictionary)_theme;

        public void Load()
        {
            _theme = new ResourceDictionary { Source = new Uri(IsDarkTheme ? DarkThemeUri : LightThemeUri, UriKind.Relative) };
        }
    }
}
