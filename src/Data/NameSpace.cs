/*
 * Serializable record pairing a namespace prefix with its URI, both kept as plain strings.
 */
namespace BelveNex.Plugins.Xml.Data
{
    using System;

    [SerializableClass]
    public class NameSpace
    {
        [SerializableProperty]
        public string Prefix { get; set; }

        [SerializableProperty]
        public string Uri { get; set; }
    }
}
