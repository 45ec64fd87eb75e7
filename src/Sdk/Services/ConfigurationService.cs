/*
 * Keeps one plug-in setting as a DataContract XML file in the terminal's configs directory; a
 * subclass gives the file name and the default. Get caches the value under the full file path, so
 * the file is read once. Save writes the file and then puts the saved object in the cache, so
 * later Get calls return that same object.
 */
using System.IO;
using System.Runtime.Serialization;
using LazyCache;
using Plugin.Sdk.Models;
using Serilog;

namespace Plugin.Sdk.Services
{
    /// <summary>
    /// Конфигурация плагина в XML файле папки конфигураций терминала
    /// </summary>
    public abstract class ConfigurationService<T> where T : class
    {
        /// <summary>
        /// The field is static in a generic class, so there is one serializer per setting type T.
        /// </summary>
        private static readonly DataContractSerializer Serializer = new DataContractSerializer(typeof(T));

        private readonly GeneralTerminalInfo _generalTerminal;
        private readonly IAppCache _appCache;
        private readonly ILogger _logger;

        protected ConfigurationService(GeneralTerminalInfo generalTerminal, IAppCache appCache, ILogger logger)
        {
            _generalTerminal = generalTerminal;
            _appCache = appCache;
            _logger = logger;
        }

        protected abstract string ConfigFileName { get; }

        private string ConfigPath => Path.Combine(_generalTerminal.ConfigsDirectory, ConfigFileName);

        /// <summary>
        /// Читает конфигурацию из файла; если файла ещё нет — конфигурация по умолчанию
        /// </summary>
        public virtual T Load()
        {
            if (!File.Exists(ConfigPath))
            {
                _logger.Information("Файл {Path} не найден, используется конфигурация по умолчанию", ConfigPath);
                // The default is not written to disk; the file appears only after Save.
                return GetDefaultConfig();
            }

            using (var stream = File.OpenRead(ConfigPath))
            {
                return (T)Serializer.ReadObject(stream);
            }
        }

        protected abstract T GetDefaultConfig();

        /// <summary>
        /// Конфигурация из кэша, при первом обращении — из файла
        /// </summary>
        public T Get()
        {
            // Two services with the same file name share one cache entry, since the path is the
            // key.
            return _appCache.GetOrAdd(ConfigPath, Load);
        }

        public void Save(T config)
        {
            Directory.CreateDirectory(_generalTerminal.ConfigsDirectory);
            using (var stream = File.Create(ConfigPath))
            {
                Serializer.WriteObject(stream, config);
            }
            // Runs only after the write has succeeded; if writing throws, the cache keeps the
            // previous value.
            _appCache.Add(ConfigPath, config);
            _logger.Information("Конфигурация сохранена в {Path}", ConfigPath);
        }
    }
}
