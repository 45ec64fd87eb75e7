/*
 * Runs when iiko Front loads the plug-in. It builds the Autofac container and publishes it in
 * PluginContext.Container, then registers the Method payment system and two plug-in menu buttons
 * with the host. Each host registration and the container itself go into one CompositeDisposable,
 * so Dispose releases them together. The configuration services are single instances, and the
 * payment client receives the configuration they hold at the moment it is resolved.
 */
using System.IO;
using System.Reactive.Disposables;
using Autofac;
using Autofac.Features.ResolveAnything;
using Clients.Method;
using Clients.Method.Interfaces;
using Clients.Method.Models;
using LazyCache;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.App.Services;
using Plugin.App.Services.Configs;
using Plugin.App.Wpf.ViewModels.Configs;
using Plugin.App.Wpf.Views;
using Plugin.Sdk.Interfaces;
using Plugin.Sdk.Models;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.Interfaces;
using Plugin.Sdk.Wpf.Services;
using ReactiveUI;
using Resto.Front.Api;
using Serilog;

namespace Plugin.App
{
    /// <summary>
    /// Плагин Method: iiko Front создаёт его при загрузке и освобождает при выгрузке
    /// </summary>
    public sealed class MethodPlugin : IFrontPlugin
    {
        /// <summary>
        /// Holds the host registrations and the container, so that disposing the plug-in releases
        /// all of them.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public MethodPlugin()
        {
            var operations = Resto.Front.Api.PluginContext.Operations;
            var configsDirectory = operations.GetConfigsDirectoryPath();
            var builder = new ContainerBuilder();
            // ExternallyOwned keeps the container's disposal from disposing the host's operations
            // object.
            builder.RegisterInstance(operations).ExternallyOwned();
            builder.RegisterInstance(new GeneralTerminalInfo { ConfigsDirectory = configsDirectory });
            builder.RegisterInstance(new CachingService()).As<IAppCache>();
            // The daily rolling file appends the date after "method-" in the logs subfolder of the
            // configs folder.
            builder.RegisterInstance(new LoggerConfiguration()
                .WriteTo.File(Path.Combine(configsDirectory, "logs", "method-.log"), rollingInterval: RollingInterval.Day)
                .CreateLogger()).As<ILogger>();
            builder.RegisterType<MethodConfigurationService>().As<ConfigurationService<MethodConfig>>().SingleInstance();
            builder.RegisterType<UiConfigurationService>().As<ConfigurationService<UiConfig>>().SingleInstance();
            builder.RegisterType<GeneralConstantsService>().As<IGeneralConstantsService>();
            // PurchaseClient's constructor parameter named configuration receives the MethodConfig
            // current at each resolution. If that parameter is renamed, this rule no longer
            // matches it.
            builder.RegisterType<PurchaseClient>().As<IPurchaseClient>().WithParameter(
                (parameter, context) => parameter.Name == "configuration",
                (parameter, context) => context.Resolve<ConfigurationService<MethodConfig>>().Get());
            builder.RegisterType<MethodPurchaseService>().As<IMethodPurchaseService>();
            builder.RegisterType<DiagnosticService>().As<IDiagnosticService>();
            builder.RegisterType<MethodPaymentProcessor>();
            builder.RegisterType<ViewService>().As<IViewService>();
            builder.RegisterType<DialogService>().As<IDialogService>();
            builder.RegisterType<SimpleResourceService>().As<ResourceService>();
            // Модели представлений и представления создаются только при открытии окна: где нет WPF, их типы не загрузить
            builder.RegisterSource(new AnyConcreteTypeNotAlreadyRegisteredSource(type => type.Name.EndsWith("ViewModel")));
            // Each view is built by its own lambda, so every resolution creates a new view
            // instance.
            builder.Register<IViewFor<MethodConfiguratorViewModel>>(context => new MethodConfiguratorView());
            builder.Register<IViewFor<TablesConfiguratorViewModel>>(context => new TablesConfiguratorView());
            builder.Register<IViewFor<UiConfiguratorViewModel>>(context => new UiConfiguratorView());
            builder.Register<IViewFor<GuestQrViewModel>>(context => new GuestQrView());
            var container = builder.Build();
            PluginContext.Container = container;

            // The processor is resolved once. It holds only factories, so every Pay call resolves
            // new purchase and view services.
            _disposables.Add(operations.RegisterPaymentSystem(container.Resolve<MethodPaymentProcessor>()));
            // Each menu callback resolves the view service at click time, not at load time.
            _disposables.Add(operations.AddButtonToPluginsMenu("Method: настройка оплаты",
                viewManager => container.Resolve<IViewService>().ShowMethodConfiguratorDialog(viewManager)));
            _disposables.Add(operations.AddButtonToPluginsMenu("Method: оформление",
                viewManager => container.Resolve<IViewService>().ShowUiConfiguratorDialog(viewManager)));
            // The container is added last, and CompositeDisposable disposes in the order items
            // were added. The host registrations are therefore released before the container is
            // disposed.
            _disposables.Add(container);
        }

        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
