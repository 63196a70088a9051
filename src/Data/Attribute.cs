/*
 * Name/value pair marked as a serializable class, inheriting its Name and Value properties.
 */
namespace BelveNex.Plugins.Xml.Data
{
    [SerializableClass]
    public class Attribute : NameValueData
    {
    }
}
