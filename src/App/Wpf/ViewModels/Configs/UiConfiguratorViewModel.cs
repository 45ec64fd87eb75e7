/*
 * Backs the interface settings window, whose only option is DarkMode, stored as a UiConfig through
 * a configuration service. LoadConfig copies the stored value into the bound property, and
 * SaveConfig writes it back on a background task and then closes the window.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.Interfaces;
using Plugin.Sdk.Wpf.ViewModels;
using Plugin.Sdk.Wpf.Views;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using Serilog;
using Clients.Method.Extensions;

namespace Plugin.App.Wpf.ViewModels.Configs
{
    public class UiConfiguratorViewModel : ReactiveObject, IRoutableViewModel
    {
        public UiConfiguratorViewModel(
            ILogger logger,
            ConfigurationService<UiConfig> configurationService,
            IDialogService dialogService,
            IScreen screen,
            IViewManager viewManager
            )
        {
            HostScreen = screen;
            _configurationService = configurationService;
            _dialogService = dialogService;
            ViewManager = viewManager;
            _logger = logger;
            // Errors from either command are only logged through the subscriptions below; no
            // dialog is shown.
            LoadConfigCommand = ReactiveCommand.CreateFromObservable(LoadConfig);
            SaveConfigCommand = ReactiveCommand.CreateFromObservable(SaveConfig);
            _disposables = new CompositeDisposable();
            _disposables.Add(LoadConfigCommand.ThrownExceptions.Subscribe(ex =>
            {
                _logger.Error(ex, ex.Message);
            }));
            _disposables.Add(SaveConfigCommand.ThrownExceptions.Subscribe(ex =>
            {
                _logger.Error(ex, ex.Message);
            }));
        }

        #region Properties

        [Reactive]
        public bool DarkMode { get; set; }

        #endregion

        #region ViewUtils

        public Dispatcher Dispatcher => (HostScreen as AppRouterScreen).View.Dispatcher;
        public string UrlPathSegment => "UiConfiguratorView";
        public IScreen HostScreen { get; }
        public IViewManager ViewManager { get; }

        #endregion


        #region Commands

        public ReactiveCommand<Unit, Unit> LoadConfigCommand { get; }
        public ReactiveCommand<Unit, Unit> SaveConfigCommand { get; }
        /// <summary>
        /// Closes the window directly; unlike the other configurator windows, it does not dispose
        /// the subscriptions first.
        /// </summary>
        public ReactiveCommand<Unit, Unit> CloseCommand => ReactiveCommand.Create((HostScreen as AppRouterScreen).View.Close);

        #endregion

        #region Methods

        public IObservable<Unit> LoadConfig()
        {
            // Runs on the main-thread scheduler so that DarkMode raises its change notification on
            // the UI thread.
            return Observable.Start(() =>
            {
                _config = _configurationService.Get();
                DarkMode = _config.DarkMode;
            }, RxApp.MainThreadScheduler);
        }

        public IObservable<Unit> SaveConfig()
        {
            return Observable.StartAsync(() => Task.Factory.StartNew(() =>
            {
                // Builds a fresh UiConfig from DarkMode alone instead of updating the one read by
                // LoadConfig.
                _configurationService.Save(new UiConfig
                {
                    DarkMode = DarkMode
                });
                // The window close is sent to the dispatcher because this code runs on a
                // thread-pool task.
                Dispatcher.Invoke(() =>
                {
                    (HostScreen as AppRouterScreen).View.Close();
                });
            }), RxApp.MainThreadScheduler);
        }

        #endregion

        #region PrivateFields

        /// <summary>
        /// Holds the error-logging subscriptions; no code in this class disposes them.
        /// </summary>
        private readonly CompositeDisposable _disposables;
        private readonly ILogger _logger;
        private readonly ConfigurationService<UiConfig> _configurationService;
        private readonly IDialogService _dialogService;
        private UiConfig _config;

        #endregion
    }
}
