/*
 * Changes the value at an XPath in a named session's document. DescribeStep reports the XPath, the
 * new value and the session. Execute checks the XPath and reads the new value through RNewValue.
 * It then passes that value, AttrName, bApplyToTextNode and editMode to the session client's
 * EditNode.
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
            LabelResource = "ActivityLabelXmlEditNode",
            TitleResource = "ActivityTitleXmlEditNode",
            CategoryResource = "CategoryNode",
            KeywordsResource = "KeywordsXmlEditNode",
            HelpId = 1006805)]
    [LegacyActivity(ActionTag = "AMXMLEDITNODE")]
    [Activity(Id = "edit_node", BelongsTo = typeof(XmlAction), BinderType = typeof(EditNodeBinder))]
    public class EditNodeActivity : ActivityInfo
    {
        public override void DescribeStep(DescribeStepArgs args)
        {
            EditNodeBinder binder = args.Binder as EditNodeBinder;
            StringBuilder builder = args.Builder;
            string xpath = binder.XPath;
            string newValue = binder.NewValue;
            builder.Append(string.Format(R.ActivitySDXmlEditNode, xpath, newValue));
            builder.Append(string.Format(R.ActivitySDXmlSession, binder.SessionName));
        }

        public override void Execute(ExecuteArgs args)
        {
            EditNodeBinder binder = (EditNodeBinder)args.Binder;
            XmlClient.CheckXPath(binder.RXPath);
            // RNewValue is read outside the lambda, so it is resolved before WithSession runs and
            // is captured as a local.
            string newValue = binder.RNewValue;
            StepHelper.WithSession(args.Context, binder.SessionName, client => client.EditNode(binder.XPath, binder.AttrName, newValue, binder.bApplyToTextNode, binder.editMode));
        }
    }
}
