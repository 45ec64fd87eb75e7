/*
 * Lists every table of the host terminal group's restaurant sections and lets the user set an
 * MtdRef for each one, stored in MethodConfig.TablesMtdRef. A SourceList holds the rows, and a
 * DynamicData pipeline sorts them by section name and table number into TablesBindable for the
 * view. LoadConfig replaces the rows from the front API and the saved map. SaveConfig rebuilds the
 * map from the rows and then closes the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using DynamicData;
using DynamicData.Binding;
using Plugin.App.Models;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.ViewModels;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Resto.Front.Api;
using Resto.Front.Api.Data.Organization.Sections;
using Resto.Front.Api.UI;
using Serilog;
using Clients.Method.Models;

namespace Plugin.App.Wpf.ViewModels.Configs
{
    public class TablesConfiguratorViewModel : ReactiveObject, IRoutableViewModel
    {
        public TablesConfiguratorViewModel(
            ILogger logger,
            ConfigurationService<MethodConfig> configurationService,
            IOperationService operationService,
            IScreen screen,
            IViewManager viewManager
            )
        {
            HostScreen = screen;
            _configurationService = configurationService;
            _operationService = operationService;
            ViewManager = viewManager;
            _logger = logger;
            // Rows are edited in Tables, and the view binds only to TablesBindable, which the
            // pipeline below keeps in sync.
            Tables = new SourceList<TableData>();
            TablesBindable = new ObservableCollectionExtended<TableData>();
            LoadConfigCommand = ReactiveCommand.CreateFromObservable(LoadConfig);
            SaveConfigCommand = ReactiveCommand.CreateFromObservable(SaveConfig);
            _disposables = new CompositeDisposable();
            // The sort is by SectionName, then by Number, which is a string, so any change to
            // Tables re-sorts the bound collection. Disposing the subscription stops the sync.
            _disposables.Add(Tables.Connect()
                .Sort(SortExpressionComparer<TableData>.Ascending(t => t.SectionName)
                .ThenByAscending(t => t.Number))
                .Bind(TablesBindable)
                .Subscribe());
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
        public SourceList<TableData> Tables { get; set; }
        [Reactive]
        public IObservableCollection<TableData> TablesBindable { get; set; }

        #endregion

        #region ViewUtils

        public Dispatcher Dispatcher => (HostScreen as AppRouterScreen).View.Dispatcher;
        public string UrlPathSegment => "TablesConfiguratorView";
        public IScreen HostScreen { get; }
        public IViewManager ViewManager { get; }

        #endregion


        #region Commands

        public ReactiveCommand<Unit, Unit> LoadConfigCommand { get; }
        public ReactiveCommand<Unit, Unit> SaveConfigCommand { get; }
        public ReactiveCommand<Unit, Unit> CloseCommand => ReactiveCommand.Create(DisposeAndClose);

        #endregion

        #region Methods

        public IObservable<Unit> LoadConfig()
        {
            return Observable.Start(() =>
            {
                var tablesMtdRef = _configurationService.Get().TablesMtdRef;
                // The same table can appear in more than one section; grouping by Id keeps only
                // its first occurrence, so the map key stays unique and SaveConfig's Add cannot
                // hit a duplicate.
                var hostTables = _operationService
                        .GetTerminalsGroupRestaurantSections(_operationService.GetHostTerminalsGroup())
                        .SelectMany(section => section.Tables)
                        .GroupBy(table => table.Id)
                        .Select(group => group.First())
                        .Select(x => new TableData
                        {
                            SectionName = x.RestaurantSection.Name,
                            Id = x.Id,
                            Number = x.Number.ToString(),
                            TableName = x.Name,
                            MtdRef = tablesMtdRef.TryGetValue(x.Id, out var mtdRef) ? mtdRef : null
                        })
                        .ToList();
                // Tables is bound to the UI, so it is replaced on the dispatcher thread. Clearing
                // before AddRange avoids doubled rows when the load runs again.
                Dispatcher.Invoke(() =>
                {
                    Tables.Clear();
                    Tables.AddRange(hostTables);
                });
            }, RxApp.MainThreadScheduler);
        }

        public IObservable<Unit> SaveConfig()
        {
            return Observable.StartAsync(() => Task.Factory.StartNew(() =>
            {
                // Starts from the stored config rather than a new one, so the payment settings are
                // kept and only the table map is rebuilt.
                var config = _configurationService.Get();
                config.TablesMtdRef.Clear();
                foreach (var table in Tables.Items)
                {
                    // Rows with an empty or null MtdRef are left out, so clearing a field removes
                    // that table from the saved map.
                    if (!string.IsNullOrEmpty(table.MtdRef))
                    {
                        config.TablesMtdRef.Add(table.Id, table.MtdRef);
                    }
                }
                _configurationService.Save(config);
                // Closing has to go through the dispatcher because this body runs on a thread-pool
                // task.
                Dispatcher.Invoke(DisposeAndClose);
            }), RxApp.MainThreadScheduler);
        }

        #endregion

        #region PrivateFields

        private readonly CompositeDisposable _disposables;
        private readonly IOperationService _operationService;
        private readonly ILogger _logger;
        private readonly ConfigurationService<MethodConfig> _configurationService;

        #endregion

        void DisposeAndClose()
        {
            _disposables?.Dispose();
            (HostScreen as AppRouterScreen)?.View.Close();
        }
    }
}
