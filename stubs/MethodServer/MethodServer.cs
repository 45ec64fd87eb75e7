// Stand-in for the Method payment service's web API (the real server can't be had here): one sector with its key
// and signature digest, orders kept in memory, the guest's Purchase page. Start: mono MethodServer.exe address port sector key [sha256]
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace MethodServer
{
    public class MethodOrder
    {
        public int Amount { get; set; }
        public string Description { get; set; }
        public string MtdRef { get; set; }
        public string State { get; set; } = "REGISTERED";
    }

    public sealed class Server : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _sector;
        private readonly string _key;
        private readonly bool _sha256;
        private long _lastId;

        public ConcurrentDictionary<long, MethodOrder> Orders { get; } = new ConcurrentDictionary<long, MethodOrder>();

        public Server(string address, int port, int sector, string key, bool sha256)
        {
            _sector = sector.ToString();
            _key = key;
            _sha256 = sha256;
            _listener.Prefixes.Add($"http://{address}:{port}/webapi/");
            _listener.Start();
            Task.Run(Listen);
        }

        public static void Main(string[] args)
        {
            using (new Server(args[0], int.Parse(args[1]), int.Parse(args[2]), args[3], args.Length > 4 && args[4] == "sha256"))
            {
                Console.WriteLine($"Method stand-in on http://{args[0]}:{args[1]}/webapi/, sector {args[2]}; Ctrl+C stops it");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Dispose() => _listener.Close();

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                var (contentType, text) = Answer(context.Request);
                var bytes = Encoding.UTF8.GetBytes(text);
                context.Response.ContentType = contentType + "; charset=utf-8";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private (string ContentType, string Text) Answer(HttpListenerRequest request)
        {
            var method = request.Url.AbsolutePath.Substring("/webapi/".Length);
            if (method == "Purchase")
            {
                return Purchase(Parse(request.Url.Query.TrimStart('?')), request.HttpMethod == "POST");
            }

            var form = Parse(new StreamReader(request.InputStream).ReadToEnd());
            var signed = form.Where(p => p.Name != "signature").Select(p => p.Value);
            if (Value(form, "sector") != _sector || Value(form, "signature") != Sign(signed))
            {
                return Error("Неверная подпись или сектор");
            }

            long.TryParse(Value(form, "id"), out var id);
            Orders.TryGetValue(id, out var order);
            switch (method)
            {
                case "Register":
                    id = Interlocked.Increment(ref _lastId);
                    Orders[id] = new MethodOrder
                    {
                        Amount = int.Parse(Value(form, "amount")),
                        Description = Value(form, "description"),
                        MtdRef = Value(form, "mtd_ref")
                    };
                    return OrderXml(id);
                case "Order" when order != null:
                    return OrderXml(id);
                case "Reverse" when order != null && order.State != "REVERSED":
                    order.State = "REVERSED";
                    return OrderXml(id);
                default:
                    return Error("Заказ не найден или операция недоступна");
            }
        }

        /// <summary>Страница оплаты для гостя; POST на ту же ссылку — гость оплатил</summary>
        private (string, string) Purchase(List<(string Name, string Value)> query, bool pay)
        {
            long.TryParse(Value(query, "id"), out var id);
            if (Value(query, "sector") != _sector || Value(query, "signature") != Sign(new[] { _sector, Value(query, "id") })
                || !Orders.TryGetValue(id, out var order))
            {
                return Error("Неверная ссылка на оплату");
            }

            if (pay && order.State == "REGISTERED")
            {
                order.State = "COMPLETED";
            }

            var button = order.State == "REGISTERED" ? "<form method=\"post\"><button>Оплатить</button></form>" : order.State;
            return ("text/html", $"<html><body><h1>{WebUtility.HtmlEncode(order.Description)}</h1><p>{order.Amount / 100m} руб.</p>{button}</body></html>");
        }

        private (string, string) OrderXml(long id) =>
            ("application/xml", $"<order><id>{id}</id><state>{Orders[id].State}</state><amount>{Orders[id].Amount}</amount></order>");

        private static (string, string) Error(string description) =>
            ("application/xml", $"<error><description>{description}</description></error>");

        private string Sign(IEnumerable<string> values)
        {
            using (HashAlgorithm algorithm = _sha256 ? SHA256.Create() : (HashAlgorithm)MD5.Create())
            {
                var hash = algorithm.ComputeHash(Encoding.UTF8.GetBytes(string.Concat(values) + _key));
                var hex = BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(hex));
            }
        }

        private static List<(string Name, string Value)> Parse(string text) =>
            text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .Select(pair => (WebUtility.UrlDecode(pair[0]), WebUtility.UrlDecode(pair.Length > 1 ? pair[1] : "")))
                .ToList();

        private static string Value(List<(string Name, string Value)> values, string name) =>
            values.FirstOrDefault(p => p.Name == name).Value;
    }
}
