/*
 * Checks the configuration services and the Method settings form against files in a temporary
 * folder. It covers the defaults on a first read, what a reread shows after Save, and when the
 * save command is enabled. Each service gets its own cache, so a newly created service reads back
 * from the file what an earlier one saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Linq;
using Clients.Method.Models;
using LazyCache;
using LazyCache.Providers;
using Microsoft.Extensions.Caching.Memory;
using Plugin.App.Models;
using Plugin.App.Services.Configs;
using Plugin.App.Wpf.ViewModels.Configs;
using Plugin.Sdk.Models;
using Serilog;
using Xunit;

namespace Plugin.Tests
{
    public class ConfigurationTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so each test gets its own folder under a
        /// new Guid.
        /// </summary>
        private readonly GeneralTerminalInfo _terminal = new GeneralTerminalInfo
        {
            ConfigsDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())
        };

        /// <summary>Свой кэш на каждый сервис: иначе CachingService делит один MemoryCache и файл не перечитывается</summary>
        private static IAppCache NewCache() =>
            new CachingService(new MemoryCacheProvider(new MemoryCache(new MemoryCacheOptions())));

        private MethodConfigurationService NewMethodService() =>
            new MethodConfigurationService(_terminal, NewCache(), Log.Logger);

        [Fact]
        public void MethodConfigGivesDefaultsAndFillsEmptyValues()
        {
            // Nothing has been saved yet, so the default server comes back.
            Assert.Equal("https://test.paygine.com", NewMethodService().Get().Server);

            // Server is saved as null and LifePeriod and Currency as zero. The reread shows the
            // defaults 480 and 643 filled in, while sector 7 is kept.
            NewMethodService().Save(new MethodConfig { Sector = 7, Key = "k", TablesMtdRef = new Dictionary<Guid, string>() });
            var config = NewMethodService().Get();

            Assert.Equal(("https://test.paygine.com", 480, 643, 7), (config.Server, config.LifePeriod, config.Currency, config.Sector));
        }

        [Fact]
        public void SavedTablesMtdRefComesBack()
        {
            var table = Guid.NewGuid();
            var config = NewMethodService().Get();
            config.TablesMtdRef[table] = "mtd-5";
            NewMethodService().Save(config);

            Assert.Equal("mtd-5", NewMethodService().Get().TablesMtdRef[table]);
        }

        [Fact]
        public void UiConfigKeepsDarkMode()
        {
            var service = new UiConfigurationService(_terminal, NewCache(), Log.Logger);
            Assert.True(service.Get().DarkMode);

            service.Save(new UiConfig { DarkMode = false });

            // A new service with a new cache has to read the file, so false here comes from disk.
            Assert.False(new UiConfigurationService(_terminal, NewCache(), Log.Logger).Get().DarkMode);
        }

        [Fact]
        public void SaveConfigCommandFollowsRequiredFields()
        {
            // Only the logger and the configuration service are supplied. The test touches nothing
            // beyond the save command.
            var viewModel = new MethodConfiguratorViewModel(Log.Logger, NewMethodService(), null, null, null, null);
            var canSave = new List<bool>();
            using (viewModel.SaveConfigCommand.CanExecute.Subscribe(canSave.Add))
            {
                viewModel.Server = "https://method.example";
                viewModel.Sector = 7;
                viewModel.Key = "key";
                viewModel.Sector = 0;
            }

            // CanExecute gives false on subscription and true once server, sector and key are all
            // set. It gives false again when sector returns to 0. Repeated values do not appear,
            // which is why setting only the server and sector adds no entry.
            Assert.Equal(new[] { false, true, false }, canSave);
        }
    }
}
