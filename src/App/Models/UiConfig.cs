namespace Plugin.App.Models
{
    /// <summary>
    /// Stored in ui_config.xml; the default configuration turns dark mode on.
    /// </summary>
    public class UiConfig
    {
        /// <summary>
        /// Темный режим плагина
        /// </summary>
        public bool DarkMode { get; set; }
    }
}
