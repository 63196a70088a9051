/*
 * Pulls nodes from an existing XML file into the document of a named session. DescribeStep names
 * the file and the session. Execute checks its inputs, then works through the session the binder
 * names and passes the namespaces to the client's ImportNode as a NameValueCollection.
 */
using BelveNex.Plugins.Xml.Client;
using System.Xml;
using System.Xml.Xsl;
using BelveNex.Plugins.Xml.Actions;
using BelveNex.Plugins.Attributes;
using BelveNex.Resources.Plugins.Xml;
using BelveNex.Plugins.Xml.Binders.Xml;

namespace BelveNex.Plugins.Xml.Activities.Xml
{
    [ActivityMetadata(
        ResourceClass = typeof(R),
        LabelResource = "ActivityLabelXmlImport",
        TitleResource = "ActivityTitleXmlImport",
        CategoryResource = "CategoryGeneral",
        KeywordsResource = "KeywordsXmlImport",
        HelpId = 1006809)]
    [LegacyActivity(ActionTag = "AMXMLMERGEFILES")]
    [Activity(Id = "import", BelongsTo = typeof(XmlAction), BinderType = typeof(ImportBinder))]
    public class ImportActivity : ActivityInfo
    {
        public override void DescribeStep(DescribeStepArgs args)
        {
            ImportBinder binder = args.Binder as ImportBinder;

            var sb = args.Builder;

            string file = binder.ExistingFile;
            sb.Append(string.Format(R.ActivitySDXmlImport, file));

            sb.Append(string.Format(R.ActivitySDXmlSession, binder.SessionName));
        }

        /// <summary>
        /// A blank XPath, in the session or in the file, stands for the document element.
        /// </summary>
        public override void Execute(ExecuteArgs args)
        {
            ImportBinder binder = (ImportBinder)args.Binder;
            // Both the session XPath and the file XPath are checked, but only when they are not
            // empty, because an empty value is allowed.
            foreach (string xPath in new[] { binder.XPath, binder.XPathFile })
            {
                if (!string.IsNullOrEmpty(xPath))
                    XmlClient.CheckXPath(xPath);
            }
            StepHelper.CheckFileExists(binder.ExistingFile);
            // This step uses WithSession with the binder's session name, whereas the evaluate and
            // export steps use WithDocument with the binder.
            StepHelper.WithSession(args.Context, binder.SessionName, client => client.ImportNode(binder.XPath, binder.ExistingFile, binder.XPathFile, StepHelper.ToCollection(binder.NamespaceCollection)));
        }
    }
}
