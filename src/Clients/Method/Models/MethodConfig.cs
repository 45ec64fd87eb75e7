using System;
using System.Collections.Generic;

namespace Clients.Method.Models
{
    public class MethodConfig
    {
        /// <summary>
        /// Адрес сервера Method
        /// </summary>
        public string Server { get; set; }

        /// <summary>
        /// Сектор магазина в Method
        /// </summary>
        public int Sector { get; set; }

        /// <summary>
        /// Ключ для подписи запросов
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Идентификатор учетной записи Method по умолчанию
        /// </summary>
        public string MtdRef { get; set; }

        /// <summary>
        /// Время жизни заказа
        /// </summary>
        public int LifePeriod { get; set; }

        /// <summary>
        /// Код валюты (643 — рубль)
        /// </summary>
        public int Currency { get; set; }

        /// <summary>
        /// Учетные записи Method по идентификаторам столиков
        /// </summary>
        public Dictionary<Guid, string> TablesMtdRef { get; set; }

        /// <summary>
        /// Подписывать запросы SHA-256 вместо MD5
        /// </summary>
        public bool UseSHA256 { get; set; }
    }
}
