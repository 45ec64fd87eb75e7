/*
 * Opens the plugin's dialogs through the dialog service and runs the guest payment wait. Each
 * configuration dialog receives the view manager as a named constructor parameter. The payment
 * flow shows the payment link as a QR code on a secondary screen when one exists. It then opens a
 * wait dialog, giving it IsPaid as the completion check plus cancel and success callbacks that
 * update the QR view.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Windows;
using Autofac;
using Clients.Method.Models;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.App.Wpf.ViewModels.Configs;
using Plugin.Sdk.Wpf.Extensions;
using Plugin.Sdk.Wpf.Helpers;
using Serilog;
using Resto.Front.Api.UI;
using Plugin.Sdk.Wpf.Enums;
using Plugin.Sdk.Wpf.Interfaces;

namespace Plugin.App.Services
{
    public class ViewService : IViewService
    {
        private readonly ILogger _logger;
        private readonly IDialogService _dialogService;

        public ViewService(ILogger logger, IDialogService dialogService)
        {
            _logger = logger;
            _dialogService = dialogService;
        }

        public void ShowMethodConfiguratorDialog(IViewManager viewManager)
        {
            // Only the payment-settings dialog needs admin permission. Without it, a notification
            // is shown instead and no dialog opens.
            if (viewManager.CheckAdminPermission())
            {
                _dialogService.ShowDialog<MethodConfiguratorViewModel>(new NamedParameter("viewManager", viewManager));
            }
            else
            {
                _dialogService.ShowNotification("Ошибка","Для сохранения данных необходимо использовать пин код пользователя с правами администратора.", "Назад");
            }
        }
        
        public void ShowTablesConfiguratorDialog(IViewManager viewManager)
        {
            _dialogService.ShowDialog<TablesConfiguratorViewModel>(new NamedParameter("viewManager", viewManager));
        }
        
        public void ShowUiConfiguratorDialog(IViewManager viewManager)
        {
            _dialogService.ShowDialog<UiConfiguratorViewModel>(new NamedParameter("viewManager", viewManager));
        }

        public GuestQrViewModel ShowGuestQr(string qrCodeString)
        {
            // The guest view only goes to a non-primary screen. With a single display, the method
            // logs, returns null, and shows nothing to the guest.
            var screen = ScreenHelper.GetScreen(item => !item.Primary);
            if (screen == null)
            {
                _logger.Information("Гостевой экран отсутствует, вывод QR кода для гостя не производится.");
                return null;
            }

            return _dialogService.Show<GuestQrViewModel>(ProcessAttachingType.IndependentScreen, screen, new NamedParameter("qrCodeString", qrCodeString));
        }

        public void ShowWaitPaymentDialog(IMethodPurchaseService purchaseService, MethodPaymentData paymentData)
        {
            // viewModel is null when there is no second screen, which is why the callbacks below
            // use null-conditional calls.
            var viewModel = ShowGuestQr(paymentData.PayLink);
            
            _dialogService.ShowWait("Ожидание оплаты гостя через Method",
                "Если возникли проблемы с оплатой, нажмите на кнопку \"Отмена и возврат средств\" и предложите гостю другой способ оплаты.",
                "Отмена и возврат средств",
                delegate { return purchaseService.IsPaid(paymentData.Id); },
                delegate
                {
                    // The cancel callback marks paymentData as failed in place, so the caller sees
                    // the cancellation through the same object it passed in.
                    paymentData.Success = false;
                    paymentData.ErrorMessage = "Оплата была отменена.";
                    viewModel?.SetCancelStateCommand.Execute().RunAsync(CancellationToken.None);
                }, 
                delegate
                {
                    viewModel?.SetPaidStateCommand.Execute().RunAsync(CancellationToken.None);
                }
            );
        }
    }
}
