/*
 * Carries the settings describing an XML document to open or create. These are the source kind, a
 * file name or text, root node name and value, attributes, namespaces, default namespace and
 * prefix, and an overwrite flag, the same settings SessionControlBinder holds for a Custom
 * provider.
 */
using BelveNex.Plugins.Xml.Actions;
using System.Collections.Specialized;

namespace BelveNex.Plugins.Xml.Constructs
{
    public class XmlConstruct
    {
        public XmlSource Source { get; set; }
        public string FileName { get; set; }
        public string Text { get; set; }
        public NameValueCollection Attributes { get; set; }

        public NameValueCollection NameSpace { get; set; }

        public bool Overwrite { get; set; }
        public string RootNode { get; set; }
        public string RootNodeValue { get; set; }
        public string DefaultNameSpace { get; set; }
        public string DefaultNameSpacePrefix { get; set; }
    }

}
