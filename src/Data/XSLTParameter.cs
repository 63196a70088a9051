/*
 * Name/value pair for an XSLT parameter, inheriting Name and Value from its base.
 */
namespace BelveNex.Plugins.Xml.Data
{
    [SerializableClass]
    public class XSLTParameter : NameValueData
    {
    }
}
