using Autofac;

namespace Plugin.App
{
    /// <summary>
    /// Null until the MethodPlugin constructor runs.
    /// </summary>
    public static class PluginContext
    {
        /// <summary>
        /// Контейнер плагина; его собирает MethodPlugin при загрузке
        /// </summary>
        public static IContainer Container { get; set; }
    }
}
