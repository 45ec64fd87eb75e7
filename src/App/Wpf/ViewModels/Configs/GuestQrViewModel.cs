/*
 * Backs the guest-facing QR window. It renders the payment link as a QR image, and later shows a
 * paid or cancelled state before closing the window after a pause. Each command does its work in a
 * background task but routes property changes and the window close through the host view's
 * Dispatcher. Exceptions from all three commands are logged through ThrownExceptions subscriptions
 * held in _disposables. HostScreen must be an AppRouterScreen, because both Dispatcher and the
 * close step cast to that type.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.App.Enums;
using QRCoder;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Serilog;
using System.Windows.Media;
using System.Windows.Threading;
using Plugin.Sdk.Wpf.ViewModels;
using QRCoder.Xaml;
using Splat;
using ILogger = Serilog.ILogger;

namespace Plugin.App.Wpf.ViewModels.Configs
{
    public class GuestQrViewModel : ReactiveObject, IRoutableViewModel, IEnableLogger
    {
        private readonly CompositeDisposable _disposables;
        private readonly ILogger _logger;
        
        private readonly string _qrCodeString;

        [Reactive]
        public DrawingImage QrCodeSource { get; set; }
        
        [Reactive]
        public GuestQrViewState State { get; set; }
        
        public Dispatcher Dispatcher => (HostScreen as AppRouterScreen).View.Dispatcher;
        
        public string UrlPathSegment => nameof(GuestQrViewModel);
        
        public IScreen HostScreen { get; }

        public ReactiveCommand<Unit, Unit> GenerateQrCodeCommand { get; }
        public ReactiveCommand<Unit, Unit> SetPaidStateCommand { get; }
        public ReactiveCommand<Unit, Unit> SetCancelStateCommand { get; }
        
        public GuestQrViewModel(ILogger logger, IScreen screen, string qrCodeString)
        {
            _qrCodeString = qrCodeString;
            _logger = logger;

            HostScreen = screen;

            GenerateQrCodeCommand = ReactiveCommand.CreateFromObservable(GenerateQrCode);
            SetPaidStateCommand = ReactiveCommand.CreateFromObservable(SetPaidState);
            SetCancelStateCommand = ReactiveCommand.CreateFromObservable(SetCancelState);
            
            _disposables = new CompositeDisposable();
            // Subscribing to ThrownExceptions stops command failures from reaching the ReactiveUI
            // default exception handler; they are only logged.
            _disposables.Add(GenerateQrCodeCommand.ThrownExceptions.Subscribe(ex =>
            {
                _logger.Error(ex, ex.Message);
            }));
            _disposables.Add(SetPaidStateCommand.ThrownExceptions.Subscribe(ex =>
            {
                _logger.Error(ex, ex.Message);
            }));
            _disposables.Add(SetCancelStateCommand.ThrownExceptions.Subscribe(ex =>
            {
                _logger.Error(ex, ex.Message);
            }));
        }

        public IObservable<Unit> GenerateQrCode()
        {
            return Observable
                .StartAsync(() => Task.Factory.StartNew(() =>
                {
                    var qrCodeGenerator = new QRCodeGenerator();
                    // Uses the lowest error-correction level, which keeps the module grid as small
                    // as possible for the link's length.
                    var qrCodeData = qrCodeGenerator.CreateQrCode(_qrCodeString, QRCodeGenerator.ECCLevel.L);
                    var qrCode = new XamlQRCode(qrCodeData);
                    Dispatcher.Invoke(() =>
                    {
                        State = GuestQrViewState.Wait;
                        // The image is drawn at 10 pixels per module, in opaque black on a fully
                        // transparent background, with no quiet-zone border. It is set together
                        // with the Wait state.
                        QrCodeSource = qrCode.GetGraphic(10, "#FF000000", "#00FFFFFF", false);
                    });
                }), RxApp.MainThreadScheduler);
        }
        
        public IObservable<Unit> SetPaidState()
        {
            return Observable
                .StartAsync(() => Task.Factory.StartNew(() =>
                {
                    SetStateAndClose(GuestQrViewState.Paid, TimeSpan.FromSeconds(5));
                }), RxApp.MainThreadScheduler);
        }
        
        public IObservable<Unit> SetCancelState()
        {
            return Observable
                .StartAsync(() => Task.Factory.StartNew(() =>
                {
                    SetStateAndClose(GuestQrViewState.Cancel, TimeSpan.FromSeconds(3));
                }), RxApp.MainThreadScheduler);
        }

        /// <summary>
        /// The pause blocks the background thread, not the UI thread. The state appears first, and
        /// the window closes through its dispatcher after the pause: 5 seconds for Paid and 3
        /// seconds for Cancel.
        /// </summary>
        private void SetStateAndClose(GuestQrViewState state, TimeSpan sleepBeforeClose)
        {
            Dispatcher.Invoke(() =>
            {
                State = state;
            });
            Thread.Sleep(sleepBeforeClose);
            Dispatcher.Invoke(() =>
            {
                (HostScreen as AppRouterScreen).View.Close();
            } );
        }
    }
}
