using Plugin.App.Models;

namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Amounts are in kopecks. Service errors come back as Success = false with ErrorMessage set.
    /// </summary>
    public interface IMethodPurchaseService
    {
        /// <summary>
        /// Регистрирует заказ в Method и получает ссылку на оплату
        /// </summary>
        MethodPaymentData GetPayData(int amount, string description, string mtdRef = null);

        /// <summary>
        /// Отменяет оплату заказа Method и возвращает средства
        /// </summary>
        MethodPaymentData CancelPay(long paymentId, int amount);

        /// <summary>
        /// Оплачен ли заказ Method
        /// </summary>
        bool IsPaid(long paymentId);
    }
}
