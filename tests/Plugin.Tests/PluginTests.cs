/*
 * Runs the whole plugin against an InMemoryHost in a unique temp directory and a local Method
 * server, checking its diagnostics, payment return and admin check. The constructor seeds the host
 * with the payment type keyed "method_payment", the plugin user with the default pin, and an admin
 * with pin 1111. Tests may change that state before calling Start, which creates the plugin and
 * saves _config into the static PluginContext.Container. Start must therefore run before anything
 * is resolved from the container.
 */
using System;
using System.IO;
using System.Linq;
using Autofac;
using Clients.Method.Models;
using MethodServer;
using Plugin.App;
using Plugin.App.Interfaces;
using Plugin.App.Services;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.Extensions;
using Resto.Front.Api.Host;
using Xunit;

namespace Plugin.Tests
{
    public class PluginTests : IDisposable
    {
        /// <summary>
        /// The Guid path keeps each test's host storage separate.
        /// </summary>
        private readonly InMemoryHost _host = new InMemoryHost(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
        private readonly MethodConfig _config = MethodPaymentTests.NewConfig(MethodPaymentTests.FreePort());
        private readonly string _pluginUserPin = new GeneralConstantsService().IikoUserPin;
        private readonly Server _server;
        private MethodPlugin _plugin;

        public PluginTests()
        {
            _server = new Server("127.0.0.1", new Uri(_config.Server).Port, 7, "secret", false);
            _host.PaymentTypes.Add(new PaymentType { Name = "Method", PaymentSystemKey = "method_payment" });
            _host.Users.Add(new User { Pin = _pluginUserPin });
            _host.Users.Add(new User { Pin = "1111", IsAdmin = true });
        }

        public void Dispose()
        {
            // _plugin is null when a test never calls Start.
            _plugin?.Dispose();
            _server.Dispose();
        }

        private IContainer Start()
        {
            _plugin = new MethodPlugin();
            PluginContext.Container.Resolve<ConfigurationService<MethodConfig>>().Save(_config);
            return PluginContext.Container;
        }

        /// <summary>
        /// Collects the keys of failing items in the order the diagnostic service returns them.
        /// </summary>
        private string[] FailedDiagnostics() => Start().Resolve<IDiagnosticService>().GetDiagnosticItems()
            .Where(item => !item.Success).Select(item => item.DiagnosticKey).ToArray();

        [Fact]
        public void AllDiagnosticsPass() => Assert.Empty(FailedDiagnostics());

        [Fact]
        public void BrokenSetupFailsItsOwnDiagnostics()
        {
            // Each broken setting maps to one failing key: no payment types, the plugin user at
            // index 0 removed, and a wrong key that the sector refuses. Assert.Equal also compares
            // their order.
            _host.PaymentTypes.Clear();
            _host.Users.RemoveAt(0);
            _config.Key = "wrong";

            Assert.Equal(new[] { "Доступность сектора", "Настройка типов оплаты", "Настройка пользователя плагина" }, FailedDiagnostics());
        }

        [Fact]
        public void PluginUserPinIsASetting()
        {
            _host.Users[0].Pin = "2468";
            // The plugin reads its user pin from this variable, so the renamed host user still
            // matches; clearing it in finally keeps other tests on the default pin.
            Environment.SetEnvironmentVariable("METHOD_IIKO_USER_PIN", "2468");
            try { Assert.Empty(FailedDiagnostics()); }
            finally { Environment.SetEnvironmentVariable("METHOD_IIKO_USER_PIN", null); }
        }

        [Fact]
        public void ReturnPaymentReversesPaidOrder()
        {
            var payData = Start().Resolve<IMethodPurchaseService>().GetPayData(1500, "Заказ №3");
            MethodPaymentTests.PayAsGuest(payData.PayLink);
            // The rollback data carries the order id, which tells ReturnPayment which Method order
            // to reverse.
            var context = new PaymentDataContext();
            context.SetRollbackData(payData.Id);

            _host.PaymentSystems["method_payment"].ReturnPayment(15m, null, new ViewManager(), context);

            Assert.Equal("REVERSED", _server.Orders[payData.Id].State);
        }

        [Fact]
        public void AdminPermissionNeedsAdministratorsPin()
        {
            Assert.True(new ViewManager { Pin = "1111" }.CheckAdminPermission());
            // The plugin user is not an admin, so its pin is refused.
            Assert.False(new ViewManager { Pin = _pluginUserPin }.CheckAdminPermission());
        }
    }
}
