/*
 * Reads the value at an XPath into a variable. The document is either a named session or, with
 * Provider set to Custom, a document given directly on the step. DescribeStep ends with a session
 * clause or a custom-source clause to match. Execute checks the XPath, resolves the variable name
 * and stores the client's ReadNode result for XPath and AttrName through WithDocument.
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
            LabelResource = "ActivityLabelXmlReadNode",
            TitleResource = "ActivityTitleXmlReadNode",
            CategoryResource = "CategoryNode",
            KeywordsResource = "KeywordsXmlReadNode",
            HelpId = 1006811)]
    [LegacyActivity(ActionTag = "AMXMLREADNODE")]
    [Activity(Id = "read_node", BelongsTo = typeof(XmlAction), BinderType = typeof(ReadNodeBinder))]
    public class ReadNodeActivity : ActivityInfo
    {
        public override void DescribeStep(DescribeStepArgs args)
        {
            StringBuilder builder = args.Builder;
            ReadNodeBinder binder = (ReadNodeBinder)args.Binder;
            string xpath = binder.XPath;
            string variable = binder.ResultVariable;

            builder.Append(string.Format(R.ActivitySDXmlReadNode, xpath, variable));

            if (binder.Provider == Provider.Custom)
            {
                string file = binder.File;
                // The source kind comes from the raw XMLDOCUMENTFROM parameter, not from the
                // binder, and defaults to ExistingFile when absent.
                XmlSource xmlSource = args.Parameters.GetEnum("XMLDOCUMENTFROM", XmlSource.ExistingFile, false);
                if (xmlSource == XmlSource.ExistingFile)
                {
                    builder.Append(string.Format(R.ActivitySDXmlSessionCustomFile, R.Existing, file));
                }
                else if (xmlSource == XmlSource.NewFile)
                {
                    builder.Append(string.Format(R.ActivitySDXmlSessionCustomFile, R.New, file));
                }
                else
                {
                    // The remaining source kind has no file, so its resource string takes no
                    // arguments and is appended as is.
                    builder.Append(R.ActivitySDXmlSessionCustomText);
                }
            }
            else
            {
                // Any provider other than Custom is described by its session name.
                builder.Append(string.Format(R.ActivitySDXmlSession, binder.SessionName));
            }
        }

        public override void Execute(ExecuteArgs args)
        {
            ReadNodeBinder binder = (ReadNodeBinder)args.Binder;
            XmlClient.CheckXPath(binder.RXPath);
            string variable = binder.RResultVariable;
            StepHelper.WithDocument(binder, args.Context, client => args.Context.SetVariable(variable, client.ReadNode(binder.XPath, binder.AttrName)));
        }
    }
}
