using Plugin.App.Models;
using Plugin.App.Wpf.ViewModels.Configs;
using Resto.Front.Api.UI;

namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Dialogs open through the given IViewManager. A null from ShowGuestQr must be checked before
    /// its commands are used.
    /// </summary>
    public interface IViewService
    {
        void ShowMethodConfiguratorDialog(IViewManager viewManager);

        void ShowTablesConfiguratorDialog(IViewManager viewManager);

        void ShowUiConfiguratorDialog(IViewManager viewManager);

        /// <summary>
        /// Показывает QR код на гостевом экране; null, если гостевого экрана нет
        /// </summary>
        GuestQrViewModel ShowGuestQr(string qrCodeString);

        /// <summary>
        /// Ждёт оплаты гостя; при отмене кассиром ставит paymentData.Success в false
        /// </summary>
        void ShowWaitPaymentDialog(IMethodPurchaseService purchaseService, MethodPaymentData paymentData);
    }
}
