/*
 * Base type holding a Name and a Value string, each property marked serializable.
 */
namespace BelveNex.Plugins.Xml.Data
{
    public class NameValueData
    {
        [SerializableProperty]
        public string Name { get; set; }

        [SerializableProperty]
        public string Value { get; set; }
    }
}
