/*
 * Builds the plugin's list of health checks as diagnostic items. GetDiagnosticItems registers one
 * test order with the purchase client, and the sector and host checks both judge that same
 * response. Two further checks run on their own: one confirms that a payment type is bound to the
 * "method_payment" system key, and the other confirms that the plugin user's PIN authenticates.
 * Each check returns an item under a fixed key with Success set, and on failure it adds a
 * description for the operator.
 */
using System.Collections.Generic;
using System.Linq;
using Clients.Method.Interfaces;
using Clients.Method.Models;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.Sdk.Interfaces;
using Resto.Front.Api;
using TerminalMonitoring.Sdk.Models;

namespace Plugin.App.Services
{
    public class DiagnosticService : IDiagnosticService
    {
        private readonly IOperationService _operationService;
        private readonly IGeneralConstantsService _constantsService;
        private readonly IPurchaseClient _purchaseClient;

        public DiagnosticService(IOperationService operationService, IGeneralConstantsService constantsService, 
            IPurchaseClient purchaseClient)
        {
            _operationService = operationService;
            _constantsService = constantsService;
            _purchaseClient = purchaseClient;
        }
        
        /// <summary>
        /// A real order for amount 100 with a fixed description is registered on each call. The
        /// items come back in list order: sector, payment type, host, user.
        /// </summary>
        public IEnumerable<DiagnosticItem> GetDiagnosticItems()
        {
            var rest = _purchaseClient.Register(100, "Diagnostic order");
            return new List<DiagnosticItem>
            {
                CheckSectorAccess(rest),
                CheckPaymentType(),
                CheckHostAccess(rest),
                CheckPluginUser(),
            };
        }

        /// <summary>
        /// The checks escalate in order. Status 0 means no HTTP response arrived at all, so the
        /// network is suspected. A non-success status means the service replied with an error. A
        /// missing order id means the call went through but no order was created, which is reported
        /// as an unavailable sector. The item succeeds only if all three tests pass.
        /// </summary>
        private DiagnosticItem CheckSectorAccess(RestSharp.RestResponse<Order> rest)
        {
            var key = "Доступность сектора";
            
            if (rest.StatusCode == 0)
            {
                return new DiagnosticItem
                {
                    DiagnosticKey = key,
                    Description = "Неудалось получить доступ к сервису.\nПроверьте доступ к сети интернет.",
                    Success = false
                };
            }
            
            if (!rest.IsSuccessStatusCode)
            {
                return new DiagnosticItem
                {
                    DiagnosticKey = key,
                    Description = "Система Method ответила ошибкой, попробуйте еще раз.",
                    Success = false
                };
            }

            if (rest.Data?.Id == null)
            {
                return new DiagnosticItem
                {
                    DiagnosticKey = key,
                    Description = "Недоступен сектор. Проверьте настройки плагина.",
                    Success = false
                };
            }

            return new DiagnosticItem
            {
                DiagnosticKey = key,
                Success = true
            };
        }
        
        /// <summary>
        /// The check passes when at least one payment type maps to "method_payment". An empty list
        /// of payment types fails it.
        /// </summary>
        private DiagnosticItem CheckPaymentType()
        {
            var key = "Настройка типов оплаты";
            
            var paymentTypes = _operationService.GetPaymentTypes();
            var methodPaymentExist = paymentTypes.Any(item => _operationService.GetPaymentSystemKey(item) == "method_payment");
            if (!methodPaymentExist)
            {
                return new DiagnosticItem
                {
                    DiagnosticKey = key,
                    Description = "Тип оплаты не создан.",
                    Success = false
                };
            }
            
            return new DiagnosticItem
            {
                DiagnosticKey = key,
                Success = true
            };
        }
        
        /// <summary>
        /// This check only tests reachability. An HTTP error status still counts as success here
        /// because the host did answer, and the sector check reports such errors.
        /// </summary>
        private DiagnosticItem CheckHostAccess(RestSharp.RestResponse<Order> rest)
        {
            var key = "Доступность хоста";
            
            if (rest.StatusCode == 0)
            {
                return new DiagnosticItem
                {
                    DiagnosticKey = key,
                    Description = "Не удалось получить доступ к хосту.\nПроверьте доступ к сети интернет.",
                    Success = false
                };
            }
            
            return new DiagnosticItem
            {
                DiagnosticKey = key,
                Success = true
            };
        }
        
        /// <summary>
        /// Any exception thrown during PIN authentication, whatever its type, is reported as a
        /// missing plugin user, and the exception itself is discarded.
        /// </summary>
        private DiagnosticItem CheckPluginUser()
        {
            var key = "Настройка пользователя плагина";
            
            try
            {
                var iikoUserPin = _constantsService.IikoUserPin;
                _operationService.AuthenticateByPin(iikoUserPin);
                return new DiagnosticItem
                {
                    DiagnosticKey = key,
                    Success = true
                };
            }
            catch (System.Exception)
            {
                return new DiagnosticItem
                {
                    DiagnosticKey = key,
                    Description = "Не найден пользователь для плагина.",
                    Success = false
                };
            }
        }
    }
}
