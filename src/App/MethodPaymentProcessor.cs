/*
 * Carries a payment through the Method system for iiko Front's payment calls. Pay converts the sum
 * to kopecks and registers a Method order, using the Method account set for the order's first
 * table. It stores the Method order id as rollback data, then waits for the guest through the view
 * service. ReturnPayment and EmergencyCancelPayment read that id back and cancel the payment for
 * the given sum. Every failure is raised as PaymentActionFailedException carrying the service's
 * error message.
 */
using System;
using System.Linq;
using Clients.Method.Models;
using Plugin.App.Interfaces;
using Plugin.Sdk.Services;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;

namespace Plugin.App
{
    /// <summary>
    /// Платёжная система Method в iiko Front
    /// </summary>
    public class MethodPaymentProcessor : IPaymentProcessor
    {
        private readonly ConfigurationService<MethodConfig> _configurationService;
        /// <summary>
        /// Both services come from factories, so fresh ones are obtained on each payment call
        /// rather than held for the processor's lifetime.
        /// </summary>
        private readonly Func<IMethodPurchaseService> _purchaseService;
        private readonly Func<IViewService> _viewService;

        public MethodPaymentProcessor(ConfigurationService<MethodConfig> configurationService,
            Func<IMethodPurchaseService> purchaseService, Func<IViewService> viewService)
        {
            _configurationService = configurationService;
            _purchaseService = purchaseService;
            _viewService = viewService;
        }

        public string PaymentSystemKey => "method_payment";

        public string PaymentSystemName => "Method";

        public void Pay(decimal sum, IOrder order, IViewManager viewManager, IPaymentDataContext context)
        {
            var amount = ToKopecks(sum);
            string mtdRef = null;
            var table = order.Tables.FirstOrDefault();
            if (table != null)
            {
                // If TablesMtdRef is null, or has no entry for this table, mtdRef stays null. Only
                // the first table of the order is looked at.
                _configurationService.Get().TablesMtdRef?.TryGetValue(table.Id, out mtdRef);
            }

            // The same instance registers the order, is handed to the waiting dialog and cancels
            // the order, so all three act through one service.
            var purchaseService = _purchaseService();
            var paymentData = purchaseService.GetPayData(amount, $"Заказ №{order.Number}", mtdRef);
            if (!paymentData.Success)
            {
                throw new PaymentActionFailedException(paymentData.ErrorMessage);
            }

            // The id is stored before waiting, so ReturnPayment can later read it back as a long.
            context.SetRollbackData(paymentData.Id);
            _viewService().ShowWaitPaymentDialog(purchaseService, paymentData);
            // The waiting dialog sets Success to false when the cashier cancels. The registered
            // order is then cancelled for the full amount before the failure is raised.
            if (!paymentData.Success)
            {
                purchaseService.CancelPay(paymentData.Id, amount);
                throw new PaymentActionFailedException(paymentData.ErrorMessage);
            }
        }

        public void ReturnPayment(decimal sum, Guid? orderId, IViewManager viewManager, IPaymentDataContext context)
        {
            var result = _purchaseService().CancelPay(context.GetRollbackData<long>(), ToKopecks(sum));
            if (!result.Success)
            {
                throw new PaymentActionFailedException(result.ErrorMessage);
            }
        }

        public void EmergencyCancelPayment(decimal sum, Guid? orderId, IViewManager viewManager, IPaymentDataContext context)
        {
            // An emergency cancel takes exactly the same path as a return.
            ReturnPayment(sum, orderId, viewManager, context);
        }

        /// <summary>
        /// Math.Round rounds halves to even, so 12.345 gives 1234 and 12.355 gives 1236. A sum
        /// above about 21.4 million overflows int and the cast throws OverflowException.
        /// </summary>
        private static int ToKopecks(decimal sum) => (int)Math.Round(sum * 100);
    }
}
