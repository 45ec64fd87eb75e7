namespace TerminalMonitoring.Sdk.Models
{
    /// <summary>
    /// Результат одной проверки для мониторинга терминала
    /// </summary>
    public class DiagnosticItem
    {
        /// <summary>
        /// Tests identify failed checks by the text of this key.
        /// </summary>
        public string DiagnosticKey { get; set; }

        public string Description { get; set; }

        public bool Success { get; set; }
    }
}
