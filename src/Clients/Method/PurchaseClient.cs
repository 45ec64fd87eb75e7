/*
 * Calls the Method web API. Register, Reverse and Order all go through Execute, which posts the
 * sector and the given values as form fields, signs those values in order and reads the XML reply
 * as an Order. The guest payment link is built and signed locally, with no request.
 */
using System;
using System.Linq;
using Clients.Method.Extensions;
using Clients.Method.Interfaces;
using Clients.Method.Models;
using RestSharp;
using RestSharp.Serializers.Xml;

namespace Clients.Method
{
    /// <summary>
    /// Клиент веб-API Method ({Server}/webapi/)
    /// </summary>
    public class PurchaseClient : IPurchaseClient
    {
        private readonly MethodConfig _configuration;
        private readonly RestClient _client;

        public PurchaseClient(MethodConfig configuration)
        {
            _configuration = configuration;
            // The base address is fixed here. A later change to Server reaches GetPurchaseLink,
            // which recomputes it, but not the requests.
            _client = new RestClient(WebApiUrl, configureSerialization: s => s.UseDotNetXmlSerializer());
        }

        private string WebApiUrl => $"{_configuration.Server?.TrimEnd('/')}/webapi/";

        public RestResponse<Order> Register(int amount, string description, string mtdRef = null)
        {
            // The tuple order sets both the field order and the signed text; a null mtdRef falls
            // back to the configured default account.
            return Execute("Register", ("amount", amount), ("currency", _configuration.Currency), ("description", description),
                ("life_period", _configuration.LifePeriod), ("mtd_ref", mtdRef ?? _configuration.MtdRef));
        }

        public string GetPurchaseLink(long id)
        {
            // The link is signed over the sector and then the id, and is escaped because Base64
            // can contain '+', '/' and '='.
            var signature = Uri.EscapeDataString(_configuration.GetSignature(_configuration.Sector, id));
            return $"{WebApiUrl}Purchase?sector={_configuration.Sector}&id={id}&signature={signature}";
        }

        public RestResponse Reverse(long id, int amount)
        {
            return Execute("Reverse", ("id", id), ("amount", amount), ("currency", _configuration.Currency));
        }

        public RestResponse<Order> GetOrder(long id)
        {
            return Execute("Order", ("id", id));
        }

        private RestResponse<Order> Execute(string resource, params (string Name, object Value)[] parameters)
        {
            var request = new RestRequest(resource, RestSharp.Method.Post);
            var values = new (string Name, object Value)[] { ("sector", _configuration.Sector) }.Concat(parameters).ToArray();
            foreach (var (name, value) in values)
            {
                request.AddParameter(name, value?.ToString() ?? string.Empty);
            }
            // Only the values are signed, not their names: GetOrder(42) with sector 5 signs "542"
            // plus the key.
            request.AddParameter("signature", _configuration.GetSignature(values.Select(p => p.Value).ToArray()));
            return _client.Execute<Order>(request);
        }
    }
}
