namespace Plugin.Sdk.Models
{
    /// <summary>
    /// Сведения о терминале, нужные сервисам плагина
    /// </summary>
    public class GeneralTerminalInfo
    {
        /// <summary>
        /// Папка, в которой лежат конфигурации плагина
        /// </summary>
        public string ConfigsDirectory { get; set; }
    }
}
