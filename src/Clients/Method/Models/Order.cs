using System.Xml.Serialization;
using Clients.Method.Enums;

namespace Clients.Method.Models
{
    /// <summary>
    /// Заказ Method из ответа сервера
    /// </summary>
    [XmlRoot("order")]
    public class Order
    {
        [XmlElement("id")]
        public long Id { get; set; }

        [XmlElement("state")]
        public OrderState State { get; set; }
    }
}
