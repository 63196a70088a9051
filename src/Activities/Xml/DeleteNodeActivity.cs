/*
 * Deletes what an XPath selects in a named session's document, passing the binder's AttrName along
 * to the client's DeleteNode. DescribeStep writes the XPath clause followed by the session clause.
 * Execute passes RXPath to XmlClient.CheckXPath before looking up the session.
 */
using BelveNex.Plugins.Xml.Client;
using BelveNex.Plugins.Xml.Actions;
using BelveNex.Plugins.Xml.Binders.Xml;
using System.Text;
using BelveNex.Resources.Plugins.Xml;

namespace BelveNex.Plugins.Xml.Activities.Xml
{
    [ActivityMetadata(
            ResourceClass = typeof(BelveNex.Resources.Plugins.Xml.R),
            LabelResource = "ActivityLabelXmlDeleteNode",
            TitleResource = "ActivityTitleXmlDeleteNode",
            CategoryResource = "CategoryNode",
            KeywordsResource = "KeywordsXmlDeleteNode",
            HelpId = 1006804)]
    [LegacyActivity(ActionTag = "AMXMLDELETENODE")]
    [Activity(Id = "delete_node", BelongsTo = typeof(XmlAction), BinderType = typeof(DeleteNodeBinder))]
    public class DeleteNodeActivity : ActivityInfo
    {
        public override void DescribeStep(DescribeStepArgs args)
        {
            DeleteNodeBinder binder = args.Binder as DeleteNodeBinder;
            StringBuilder builder = args.Builder;
            string xpath = binder.XPath;

            builder.Append(string.Format(R.ActivitySDXmlDeleteNode, xpath));
            builder.Append(string.Format(R.ActivitySDXmlSession, binder.SessionName));
        }

        public override void Execute(ExecuteArgs args)
        {
            DeleteNodeBinder binder = (DeleteNodeBinder)args.Binder;
            XmlClient.CheckXPath(binder.RXPath);
            // The check above runs on RXPath, but the client receives the plain XPath property and
            // AttrName. The lambda runs against whichever client WithSession finds under
            // SessionName.
            StepHelper.WithSession(args.Context, binder.SessionName, client => client.DeleteNode(binder.XPath, binder.AttrName));
        }
    }
}
