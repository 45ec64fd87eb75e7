using System.Collections.Generic;
using TerminalMonitoring.Sdk.Models;

namespace Plugin.App.Interfaces
{
    /// <summary>
    /// The implementation registers a test order with the service on every call.
    /// </summary>
    public interface IDiagnosticService
    {
        /// <summary>
        /// Проверки настройки плагина для мониторинга терминала
        /// </summary>
        IEnumerable<DiagnosticItem> GetDiagnosticItems();
    }
}
