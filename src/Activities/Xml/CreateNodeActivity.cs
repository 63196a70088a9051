/*
 * Defines the create-node step. DescribeStep writes a one-line summary of the binder's settings
 * into a shared builder. Execute copies the binder's settings into a CreateNodeConstruct and hands
 * it to the named session's client. The XPath is read through RXPath and the node name through
 * RNewNode, so a blank value of either throws a missing-parameter error before the session is
 * looked up.
 */
using BelveNex.Plugins.Xml.Constructs;
using BelveNex.Plugins.Xml.Client;
using BelveNex.Plugins.Xml.Actions;
using BelveNex.Plugins.Xml.Binders.Xml;
using System.Text;
using BelveNex.Resources.Plugins.Xml;

namespace BelveNex.Plugins.Xml.Activities.Xml
{
    [ActivityMetadata(
            ResourceClass = typeof(BelveNex.Resources.Plugins.Xml.R),
            LabelResource = "ActivityLabelXmlCreateNode",
            TitleResource = "ActivityTitleXmlCreateNode",
            CategoryResource = "CategoryNode",
            KeywordsResource = "KeywordsXmlCreateNode",
            HelpId = 1006801)]
    [LegacyActivity(ActionTag = "AMXMLCREATENODE")]
    [Activity(Id = "create_node", BelongsTo = typeof(XmlAction), BinderType = typeof(CreateNodeBinder))]
    public class CreateNodeActivity : ActivityInfo
    {
        public override void DescribeStep(DescribeStepArgs args)
        {
            CreateNodeBinder binder = args.Binder as CreateNodeBinder;
            StringBuilder builder = args.Builder;
            string xpath = binder.XPath;
            string newNode = binder.NewNode;
            string newValue = binder.NewValue;

            // Two resource formats are used. With a value, the format gets node, value and XPath
            // in that order; without one, it gets just node and XPath. An empty string counts as
            // no value here.
            if (!string.IsNullOrEmpty(newValue))
                builder.Append(string.Format(R.ActivitySDXmlCreateNodeWithValue, newNode, newValue, xpath));
            else
                builder.Append(string.Format(R.ActivitySDXmlCreateNode, newNode, xpath));
            // The session clause is appended after the node clause, so the summary names the node
            // first and the session last.
            builder.Append(string.Format(R.ActivitySDXmlSession, binder.SessionName));
        }

        public override void Execute(ExecuteArgs args)
        {
            CreateNodeBinder binder = (CreateNodeBinder)args.Binder;
            // RXPath throws when the XPath is blank and otherwise returns the same text as XPath.
            // That text then goes to XmlClient.CheckXPath before any session work.
            XmlClient.CheckXPath(binder.RXPath);
            CreateNodeConstruct construct = new CreateNodeConstruct
            {
                XPath = binder.XPath,
                NodeName = binder.RNewNode,
                NodeValue = binder.NewValue,
                Attributes = StepHelper.ToCollection(binder.AttributeCollection),
                NameSpace = StepHelper.ToCollection(binder.NamespaceCollection),
                DefaultNameSpace = binder.DefaultNS,
                DefaultNameSpacePrefix = binder.DefaultNSPrefix,
                InsertMode = binder.InsertAt,
                SpecifiedNodeName = binder.SpecifiedNode,
                ExistMode = binder.NodeExist,
                NotExistMode = binder.SpecifiedNodeNotExist
            };
            // The construct is fully built before WithSession runs, so the lambda only captures it
            // and hands it to the client found under the session name.
            StepHelper.WithSession(args.Context, binder.SessionName, client => client.CreateNode(construct));
        }
    }
}
