/*
 * Order states as the server writes them in XML; COMPLETED is read as Paid.
 */
using System.Xml.Serialization;

namespace Clients.Method.Enums
{
    public enum OrderState
    {
        [XmlEnum("REGISTERED")]
        Registered,

        [XmlEnum("COMPLETED")]
        Paid,

        [XmlEnum("REVERSED")]
        Reversed
    }
}
