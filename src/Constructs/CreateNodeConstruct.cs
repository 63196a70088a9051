/*
 * Carries the settings for creating a node in an XML document: the target XPath, node name and
 * value, attributes and namespaces as name/value collections, default namespace and prefix, and
 * how to insert and what to do when the node exists or not. It has no behaviour of its own.
 */
using BelveNex.Plugins.Xml.Actions;
using System.Collections.Specialized;

namespace BelveNex.Plugins.Xml.Constructs
{
    public class CreateNodeConstruct
    {
        public string XPath { get; set; }
        public NameValueCollection Attributes { get; set; }
        public NameValueCollection NameSpace { get; set; }
        public bool Overwrite { get; set; }
        public string SpecifiedNodeName { get; set; }
        public string NodeName { get; set; }
        public string NodeValue { get; set; }
        public string DefaultNameSpace { get; set; }
        public string DefaultNameSpacePrefix { get; set; }
        public NodeInsertMode InsertMode { get; set; }
        public NodeExistMode ExistMode { get; set; }
        public NodeNotExistMode NotExistMode { get; set; }
    }
}
