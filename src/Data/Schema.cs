/*
 * Serializable record holding only the file name of a schema.
 */
namespace BelveNex.Plugins.Xml.Data
{
    [SerializableClass]
    public class Schema
    {
        [SerializableProperty]
        public string FileName { get; set; }
    }
}
