/*
 * Supplies fixed identity and telemetry values for the plugin: the license module id, release
 * version and type, project name, logging endpoints and the plugin user's PIN.
 */
using Plugin.Sdk.Interfaces;

namespace Plugin.App.Services
{
    public sealed class GeneralConstantsService : IGeneralConstantsService
    {
        public const int PluginLicense = 61040018;
        
        public const string Version = "0.3.0";

        public int PluginLicenseModuleId => PluginLicense;

        /// <summary>
        /// The PIN is read on every access from the METHOD_IIKO_USER_PIN environment variable. When
        /// the variable is unset, a built-in value is used.
        /// </summary>
        public string IikoUserPin => System.Environment.GetEnvironmentVariable("METHOD_IIKO_USER_PIN") ?? "753159";

        public string ReleaseVersion => Version;

        public string SentryDsn => "https://SENTRY_PUBLIC_KEY@sentry.vendor.example/80";

        public string ElkUrl => "https://logs.vendor.example";
        
        public string ProjectName => "iiko-method";

        public string ComponentKey => "string.Empty";

        public string ComponentToken => "string.Empty";

        public string ReleaseType => "market";
    }
}
