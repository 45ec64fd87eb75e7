/*
 * Wraps the purchase client's register, reverse and order-status calls, turning raw REST responses
 * into MethodPaymentData results or a paid flag. Each method checks the response in the same
 * order: no response (status 0), then an error status, then a missing payload or URI. It stops at
 * the first problem and returns a failure with a message for the operator.
 */
using Clients.Method.Interfaces;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Method = Clients.Method;

namespace Plugin.App.Services
{
    public class MethodPurchaseService : IMethodPurchaseService
    {
        private readonly IPurchaseClient _purchaseClient;

        public MethodPurchaseService(IPurchaseClient purchaseClient)
        {
            _purchaseClient = purchaseClient;
        }
        
        /// <summary>
        /// On success, two client calls are made: the order is registered, and then its id is used
        /// to fetch the payment link. ViewService later shows that link to the guest as a QR code.
        /// mtdRef is passed through unchanged and may be null.
        /// </summary>
        public MethodPaymentData GetPayData(int amount, string description, string mtdRef = null)
        {
            var rest = _purchaseClient.Register(amount, description, mtdRef);
            
            if (rest.StatusCode == 0)
            {
                return new MethodPaymentData
                {
                    Success = false,
                    ErrorMessage = "Неудалось получить доступ к сервису.\nПроверьте доступ к сети интернет."
                };
            }
            
            if (!rest.IsSuccessStatusCode)
            {
                return new MethodPaymentData
                {
                    Success = false,
                    ErrorMessage = "Система Method ответила ошибкой попробуйте еще раз."
                };
            }

            if (rest.Data?.Id == null)
            {
                return new MethodPaymentData
                {
                    Success = false,
                    ErrorMessage = "Система Method ответила ошибкой попробуйте еще раз."
                };
            }
            
            var payLink = _purchaseClient.GetPurchaseLink(rest.Data.Id);
                    
            return new MethodPaymentData
            {
                Id = rest.Data.Id,
                PayLink = payLink,
                Success = true
            };
        }

        /// <summary>
        /// A reversal has no payload to check, so a response without a ResponseUri is treated as a
        /// failure. On success, the same paymentId is returned with an empty PayLink.
        /// </summary>
        public MethodPaymentData CancelPay(long paymentId, int amount)
        {
            var rest = _purchaseClient.Reverse(paymentId, amount);

            if (rest.StatusCode == 0)
            {
                return new MethodPaymentData
                {
                    Success = false,
                    ErrorMessage = "Неудалось получить доступ к сервису.\nПроверьте доступ к сети интернет."
                };
            }
                
            if (!rest.IsSuccessStatusCode)
            {
                return new MethodPaymentData
                {
                    Success = false,
                    ErrorMessage = "Система Method ответила ошибкой попробуйте еще раз."
                };
            }
                
            if (rest.ResponseUri == null)
            {
                return new MethodPaymentData
                {
                    Success = false,
                    ErrorMessage = "Система Method ответила ошибкой попробуйте еще раз."
                };
            }

            return new MethodPaymentData
            {
                Id = paymentId,
                PayLink = "",
                Success = true
            };
        }

        /// <summary>
        /// Every failure, network errors included, collapses into false, so a caller cannot tell an
        /// unpaid order from an unavailable status. Only an order whose state is Paid returns true.
        /// </summary>
        public bool IsPaid(long paymentId)
        {
            var rest = _purchaseClient.GetOrder(paymentId);

            if (rest.StatusCode == 0)
            {
                return false;
            }
                
            if (!rest.IsSuccessStatusCode)
            {
                return false;
            }

            if (rest.Data?.Id == null)
            {
                return false;
            }

            if (rest.Data.State != Method.Enums.OrderState.Paid)
            {
                return false;
            }
            
            return true;
        }
    }
}
