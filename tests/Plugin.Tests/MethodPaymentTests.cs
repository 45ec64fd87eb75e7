/*
 * Exercises MethodPurchaseService against a local Method server that each test starts on a free
 * loopback port, with sector 7 and key "secret" matching the client config. Each test builds the
 * service from the shared _config, so any change to that config made before NewService takes
 * effect. A guest payment is simulated over HTTP through the pay link. Results are checked both
 * through the service and through the server's Orders record, keyed by order id.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Clients.Method;
using Clients.Method.Models;
using MethodServer;
using Plugin.App.Services;
using Xunit;

namespace Plugin.Tests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own server and config,
    /// and Dispose stops that server.
    /// </summary>
    public class MethodPaymentTests : IDisposable
    {
        /// <summary>
        /// These texts are compared exactly with ErrorMessage, so they must match the service's
        /// texts character for character.
        /// </summary>
        private const string NetworkError = "Неудалось получить доступ к сервису.\nПроверьте доступ к сети интернет.";
        private const string MethodError = "Система Method ответила ошибкой попробуйте еще раз.";

        private readonly Server _server;
        private readonly MethodConfig _config;

        public MethodPaymentTests()
        {
            _config = NewConfig(FreePort());
            // With false as the last argument, the server accepts the default client's signatures;
            // the SHA-256 test shows that true rejects them.
            _server = new Server("127.0.0.1", Port(_config), 7, "secret", false);
        }

        public void Dispose() => _server.Dispose();

        internal static int FreePort()
        {
            // Port 0 lets the OS pick an unused port, and the listener is stopped at once so that
            // the server can bind to it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        internal static MethodConfig NewConfig(int port) => new MethodConfig
        {
            Server = $"http://127.0.0.1:{port}", Sector = 7, Key = "secret", MtdRef = "mtd-default",
            LifePeriod = 480, Currency = 643, TablesMtdRef = new Dictionary<Guid, string>()
        };

        private static int Port(MethodConfig config) => new Uri(config.Server).Port;

        private MethodPurchaseService NewService() => new MethodPurchaseService(new PurchaseClient(_config));

        /// <summary>Гость открывает ссылку из QR кода и оплачивает</summary>
        internal static void PayAsGuest(string payLink)
        {
            using (var web = new WebClient())
            {
                // The GET must return the pay page containing this text before the empty POST
                // marks the order paid.
                Assert.Contains("Оплатить", web.DownloadString(payLink));
                web.UploadString(payLink, "");
            }
        }

        [Fact]
        public void OrderIsPaidOnlyAfterGuestPaysThroughLink()
        {
            var service = NewService();
            var payData = service.GetPayData(1500, "Заказ №1");
            Assert.True(payData.Success);
            Assert.False(service.IsPaid(payData.Id));

            PayAsGuest(payData.PayLink);

            Assert.True(service.IsPaid(payData.Id));
        }

        [Fact]
        public void CancelPayReversesPaidOrder()
        {
            var service = NewService();
            var payData = service.GetPayData(1500, "Заказ №2");
            PayAsGuest(payData.PayLink);

            Assert.True(service.CancelPay(payData.Id, 1500).Success);

            Assert.Equal("REVERSED", _server.Orders[payData.Id].State);
            Assert.False(service.IsPaid(payData.Id));
        }

        [Fact]
        public void RefusalsAndUnreachableServerGiveTheirTexts()
        {
            // The key no longer matches the server's, so the server refuses the request and the
            // service returns the refusal text, not the network text.
            _config.Key = "wrong";
            Assert.Equal(MethodError, NewService().GetPayData(100, "Заказ").ErrorMessage);

            // Nothing listens on a fresh free port, so both calls fail to connect; order id 1
            // never has to exist.
            _config.Server = $"http://127.0.0.1:{FreePort()}";
            Assert.Equal(NetworkError, NewService().GetPayData(100, "Заказ").ErrorMessage);
            Assert.Equal(NetworkError, NewService().CancelPay(1, 100).ErrorMessage);
        }

        [Fact]
        public void RegisterCarriesTableAccountElseConfigs()
        {
            var service = NewService();
            // An explicit account argument overrides the config's MtdRef; without it,
            // "mtd-default" from NewConfig is sent.
            Assert.Equal("mtd-table", _server.Orders[service.GetPayData(100, "Стол", "mtd-table").Id].MtdRef);
            Assert.Equal("mtd-default", _server.Orders[service.GetPayData(100, "Без стола").Id].MtdRef);
        }

        [Fact]
        public void Sha256SectorAcceptsOnlySha256Client()
        {
            var config = NewConfig(FreePort());
            // true makes this server require SHA-256 signatures; it has its own port and config,
            // so _server is left untouched.
            using (new Server("127.0.0.1", Port(config), 7, "secret", true))
            {
                Assert.False(new MethodPurchaseService(new PurchaseClient(config)).GetPayData(100, "MD5").Success);
                config.UseSHA256 = true;
                Assert.True(new MethodPurchaseService(new PurchaseClient(config)).GetPayData(100, "SHA-256").Success);
            }
        }
    }
}
