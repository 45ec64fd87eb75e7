using Clients.Method.Models;
using RestSharp;

namespace Clients.Method.Interfaces
{
    public interface IPurchaseClient
    {
        /// <summary>
        /// Регистрирует заказ; amount в копейках, mtdRef — учетная запись Method (по умолчанию из настроек)
        /// </summary>
        RestResponse<Order> Register(int amount, string description, string mtdRef = null);

        /// <summary>
        /// Ссылка на страницу оплаты заказа для гостя
        /// </summary>
        string GetPurchaseLink(long id);

        /// <summary>
        /// Возврат средств по заказу
        /// </summary>
        RestResponse Reverse(long id, int amount);

        /// <summary>
        /// Состояние заказа
        /// </summary>
        RestResponse<Order> GetOrder(long id);
    }
}
