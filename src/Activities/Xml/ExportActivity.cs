/*
 * Writes the nodes selected by an XPath in the step's document to a destination file, under a
 * given root node name. GetStepDescription summarizes the step from the raw XPATH and
 * XMLDESTINATION parameters plus the session's custom description.
 */
using BelveNex.Plugins.Xml.Client;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using BelveNex.Plugins.Aml;
using BelveNex.Plugins.Attributes;
using BelveNex.Plugins.Xml.Actions;
using BelveNex.Resources.Plugins.Xml;
using BelveNex.Plugins.Xml.Binders.Xml;

namespace BelveNex.Plugins.Xml.Activities.Xml
{
    [ActivityMetadata(
        ResourceClass = typeof(R),
        LabelResource = "ActivityLabelXmlExport",
        TitleResource = "ActivityTitleXmlExport",
        CategoryResource = "CategoryGeneral",
        KeywordsResource = "KeywordsXmlExport",
        HelpId = 1006808)]
    [LegacyActivity(ActionTag = "AMXMLEXTRACTFRAGMENT")]
    [Activity(Id = "export", BelongsTo = typeof(XmlAction), BinderType = typeof(ExportBinder))]
    public class ExportActivity : ActivityInfo
    {
        public override string GetStepDescription(AmlParam p)
    {
            StringBuilder sb = new System.Text.StringBuilder();

            string xPath = p.GetString("XPATH");
            string file = p.GetString("XMLDESTINATION");
            sb.Append(string.Format(R.ActivitySDXmlExport, xPath, file));

            sb.Append(Utilities.GetCustomDescription(p, GetSessionName(p)));

            return sb.ToString();
        }

        public override void Execute(ExecuteArgs args)
        {
            ExportBinder binder = (ExportBinder)args.Binder;
            // The XPath check and the destination overwrite check, which bExportOverwrite governs,
            // both run before WithDocument is entered, so neither depends on the document's
            // contents.
            XmlClient.CheckXPath(binder.RXPath);
            string rootNode = binder.RExportRootNodeName;
            StepHelper.CheckOverwrite(binder.RXmlDestination, binder.bExportOverwrite);
            // ExportNode receives binder.XPath and binder.XmlDestination, not the R-prefixed
            // values used in the checks above.
            StepHelper.WithDocument(binder, args.Context, client => client.ExportNode(binder.XPath, binder.XmlDestination, rootNode));
        }
    }
}
