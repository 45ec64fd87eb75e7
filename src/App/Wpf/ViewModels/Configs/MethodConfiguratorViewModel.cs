/*
 * Backs the Method payment settings screen: it loads a MethodConfig into bindable properties, lets
 * the user edit them, and stores them only after a live test call to the service succeeds and an
 * administrator check passes. LoadConfigCommand fills the properties from the configuration
 * service. SaveConfigCommand builds a new MethodConfig from those properties.
 * OpenTablesConfigurationCommand opens a per-table dialog and then refreshes the table map.
 * Command errors are logged through subscriptions held in one CompositeDisposable, which
 * DisposeAndClose releases before closing the host window.
 */
using Clients.Method.Models;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using Autofac;
using Plugin.App.Interfaces;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.Interfaces;
using Plugin.Sdk.Wpf.ViewModels;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using Serilog;
using Clients.Method.Interfaces;
using Plugin.Sdk.Wpf.Extensions;
using Plugin.Sdk.Wpf;
using Clients.Method.Extensions;

namespace Plugin.App.Wpf.ViewModels.Configs
{
    public class MethodConfiguratorViewModel : ReactiveObject, IRoutableViewModel
    {
        public MethodConfiguratorViewModel(
            ILogger logger,
            ConfigurationService<MethodConfig> configurationService,
            IViewService viewService,
            IScreen screen,
            IViewManager viewManager,
            IDialogService dialogService
            )
        {
            HostScreen = screen;
            _viewService = viewService;
            _configurationService = configurationService;
            ViewManager = viewManager;
            _dialogService = dialogService;
            _logger = logger;
            // Recomputes on every change to Server, Sector, Key or MtdRef and passes the four
            // current values to CanSaveConfig, so the Save button's enabled state follows the
            // inputs as they are typed.
            CanSaveConfigObservable = this
                .WhenAnyValue(
                    x => x.Server,
                    x => x.Sector,
                    x => x.Key,
                    x => x.MtdRef,
                    CanSaveConfig
                );
            LoadConfigCommand = ReactiveCommand.CreateFromObservable(LoadConfig);
            // Passing the can-execute observable means SaveConfig cannot run while the inputs fail
            // validation; the command reports itself disabled instead.
            SaveConfigCommand = ReactiveCommand.CreateFromObservable(SaveConfig, CanSaveConfigObservable);
            OpenTablesConfigurationCommand = ReactiveCommand.CreateFromObservable(OpenTablesConfiguration);
            _disposables = new CompositeDisposable();
            // Subscribing to ThrownExceptions keeps a failed load from reaching ReactiveUI's
            // default exception handler; the error is only logged and the screen stays open.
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
        public string Server { get; set; }
        [Reactive]
        public string MtdRef { get; set; }
        [Reactive]
        public string Key { get; set; }
        [Reactive]
        public int Sector { get; set; }
        [Reactive]
        public int LifePeriod { get; set; }
        [Reactive]
        public int Currency { get; set; }
        [Reactive]
        public bool UseSHA256 { get; set; }

        /// <summary>
        /// Maps a table id to that table's own MtdRef; SaveConfig writes this map back unchanged,
        /// so it must be current before saving.
        /// </summary>
        [Reactive]
        public Dictionary<Guid, string> TablesMtdRef { get; set; }

        #endregion

        #region PrivateProperties

        public IObservable<bool> CanSaveConfigObservable { get; }

        #endregion

        #region ViewUtils

        /// <summary>
        /// Marshals work onto the thread of the window that hosts this view model; it requires
        /// HostScreen to be an AppRouterScreen with a view attached.
        /// </summary>
        public Dispatcher Dispatcher => (HostScreen as AppRouterScreen).View.Dispatcher;
        public string UrlPathSegment => "MethodConfiguratorView";
        public IScreen HostScreen { get; }
        public IViewManager ViewManager { get; }

        #endregion


        #region Commands

        public ReactiveCommand<Unit, Unit> LoadConfigCommand { get; }
        public ReactiveCommand<Unit, Unit> SaveConfigCommand { get; }
        public ReactiveCommand<Unit, Unit> OpenTablesConfigurationCommand { get; }
        /// <summary>
        /// The getter builds a new command on every read, each one disposing the subscriptions and
        /// closing the window.
        /// </summary>
        public ReactiveCommand<Unit, Unit> CloseCommand => ReactiveCommand.Create(DisposeAndClose);

        #endregion

        #region Methods

        public IObservable<Unit> OpenTablesConfiguration()
        {
            return Observable.Start(() =>
            {
                // The dialog is shown through the window's dispatcher because it runs inside
                // Observable.Start and touches WPF objects.
                Dispatcher.Invoke(() =>
                {
                    _viewService.ShowTablesConfiguratorDialog(ViewManager);
                    // Re-reads the stored table map after the dialog call returns, so a later
                    // SaveConfig does not overwrite table references saved meanwhile with the map
                    // loaded at open time.
                    TablesMtdRef = _configurationService.Get().TablesMtdRef;
                });
            }, RxApp.MainThreadScheduler);
        }

        public IObservable<Unit> LoadConfig()
        {
            return Observable.Start(() =>
            {
                // Runs on the main-thread scheduler so that the reactive property setters raise
                // change notifications on the UI thread.
                _config = _configurationService.Get();
                Server = _config.Server;
                MtdRef = _config.MtdRef;
                Key = _config.Key;
                Sector = _config.Sector;
                LifePeriod = _config.LifePeriod;
                Currency = _config.Currency;
                TablesMtdRef = _config.TablesMtdRef;
                UseSHA256 = _config.UseSHA256;
                // WithoutSecrets strips Key, so the logged config never includes the key.
                _logger.Debug("[{ViewModel}] При открытии конфигурации был подгружен конфиг: {@Config}", nameof(MethodConfiguratorViewModel), WithoutSecrets(_config));
            }, RxApp.MainThreadScheduler);
        }

        public IObservable<Unit> SaveConfig()
        {
            // The body runs as a thread-pool task because CheckAccessToMethod makes a blocking
            // network call; only the final window close is sent back to the dispatcher.
            return Observable.StartAsync(() => Task.Factory.StartNew(() =>
            {
                var config = new MethodConfig
                {
                    Server = Server,
                    MtdRef = MtdRef,
                    Key = Key,
                    Sector = Sector,
                    LifePeriod = LifePeriod,
                    Currency = Currency,
                    TablesMtdRef = TablesMtdRef,
                    UseSHA256 = UseSHA256
                };
                _logger.Debug("[{ViewModel}] При сохранении конфигурации по инпутам был собран конфиг: {@Config}", nameof(MethodConfiguratorViewModel), WithoutSecrets(config));
                // Order matters: the service must accept the entered settings before the
                // administrator check runs, and the config is saved only when both pass. A failed
                // check leaves the stored config untouched and the window open.
                if (CheckAccessToMethod(config))
                {
                    if (ViewManager.CheckAdminPermission())
                    {
                        _configurationService.Save(config);
                        _dialogService.ShowNotification("Настройка завершена успешно",
                            "Теперь вы можете принимать оплату\nс помощью Method.", "Хорошо");
                        // DisposeAndClose touches the window, so it has to run on the dispatcher
                        // thread rather than on this background task.
                        Dispatcher.Invoke(() =>
                        {
                            DisposeAndClose();
                        });
                    }
                    else
                    {
                        _dialogService.ShowNotification("Ошибка",
                            "Для сохранения данных необходимо использовать пин код пользователя с правами администратора.", "Назад");
                    }
                }
            }), RxApp.MainThreadScheduler);
        }

        /// <summary>
        /// Returns true only when server and key are non-empty and sector is positive; for example,
        /// server "x", sector 0 and key "k" gives false because of the sector.
        /// </summary>
        internal bool CanSaveConfig(string server, int sector, string key, string mtdRef)
        {
            if (string.IsNullOrEmpty(server)) return false;
            if (sector <= 0) return false;
            if (string.IsNullOrEmpty(key)) return false;
            return true;
        }

        internal bool CheckAccessToMethod(MethodConfig config)
        {
            // Builds a purchase client from the unsaved config through the plugin's Autofac
            // container, so the test call uses exactly what the user entered.
            var purchaseClient = PluginContext.Container.Resolve<IPurchaseClient>(new NamedParameter("configuration", config));
            // Registers a test order; the result is only inspected here and never saved.
            var result = purchaseClient.Register(100, "Заказ для проверки конфигуратора");

            // A status code of 0 is treated as no response at all, which is why the message points
            // to network access rather than to the settings.
            if (result.StatusCode == 0)
            {
                _dialogService.ShowNotification("Ошибка", "Неудалось получить доступ к сервису.\nПроверьте доступ к сети интернет.", "Назад");
                return false;
            }
            if (!result.IsSuccessStatusCode)
            {
                _dialogService.ShowNotification("Ошибка", "Система Method ответила ошибкой попробуйте еще раз.", "Назад");
                return false;
            }
            // Rejects a reply with a success status whose Data is missing; such a reply is treated
            // as the account not being active.
            if (result.Data?.Id == default)
            {
                _dialogService.ShowNotification("Ошибка",
                    "Система Method не активирована. Вернитесь на предыдущий шаг и проверьте корректность введенных данных.", "Назад");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Projects every field except Key into an anonymous object for structured logging; null in
        /// gives null out.
        /// </summary>
        private static object WithoutSecrets(MethodConfig config)
        {
            return config == null ? null : new
            {
                config.Server,
                config.MtdRef,
                config.Sector,
                config.LifePeriod,
                config.Currency,
                config.TablesMtdRef,
                config.UseSHA256
            };
        }

        #endregion

        #region PrivateFields

        private readonly CompositeDisposable _disposables;
        private readonly IViewService _viewService;
        private readonly ILogger _logger;
        private readonly ConfigurationService<MethodConfig> _configurationService;
        private readonly IDialogService _dialogService;
        private MethodConfig _config;

        #endregion

        /// <summary>
        /// Disposal comes first so that the error-logging subscriptions end before the window goes
        /// away.
        /// </summary>
        void DisposeAndClose()
        {
            _disposables?.Dispose();
            (HostScreen as AppRouterScreen)?.View.Close();
        }
    }
}
