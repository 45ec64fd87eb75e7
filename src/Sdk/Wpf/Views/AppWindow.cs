/*
 * Plug-in window kept on top, with the given theme merged in and its background and foreground
 * taken from the theme's BackgroundBrush and ForegroundBrush resources.
 */
using System.Windows;

namespace Plugin.Sdk.Wpf.Views
{
    /// <summary>
    /// Окно плагина в цветах темы
    /// </summary>
    public class AppWindow : Window
    {
        public AppWindow(ResourceDictionary theme)
        {
            Title = "Method";
            Topmost = true;
            Resources.MergedDictionaries.Add(theme);
            SetResourceReference(BackgroundProperty, "BackgroundBrush");
            SetResourceReference(ForegroundProperty, "ForegroundBrush");
        }
    }
}
