/*
 * Applies an XSLT file to a document and writes the output to a file. GetStepDescription reads the
 * XSLTFILE and HTMLFILE keys directly. Execute resolves the XSLT path and checks the output file
 * against bOverwrite. It then calls the client's Transform with the document-function, script and
 * DTD flags and the XSLT collection converted by ToCollection.
 */
using BelveNex.Plugins.Xml.Binders.Xml;
using BelveNex.Plugins.Xml.Actions;
using System.Text;
using BelveNex.Resources.Plugins.Xml;

namespace BelveNex.Plugins.Xml.Activities.Xml
{
    [ActivityMetadata(
            ResourceClass = typeof(BelveNex.Resources.Plugins.Xml.R),
            LabelResource = "ActivityLabelXmlTransform",
            TitleResource = "ActivityTitleXmlTransform",
            CategoryResource = "CategoryGeneral",
            KeywordsResource = "KeywordsXmlTransform",
            HelpId = 1006814)]
    [LegacyActivity(ActionTag = "AMXMLTRANSFORM")]
    [Activity(Id = "transform", BelongsTo = typeof(XmlAction), BinderType = typeof(Binders.Xml.TransformBinder))]
    public class TransformActivity : ActivityInfo
    {
        public override string GetStepDescription(AmlParam p)
        {
            StringBuilder builder = new StringBuilder();

            string xsltDocument = p.GetString("XSLTFILE");
            string outputFile = p.GetString("HTMLFILE");

            // The output file comes first in the format arguments and the XSLT document second.
            builder.Append(string.Format(R.ActivitySDXmlTransform, outputFile, xsltDocument));
            builder.Append(Utilities.GetCustomDescription(p, GetSessionName(p)));
            return builder.ToString();
        }

        public override void Execute(ExecuteArgs args)
        {
            TransformBinder binder = (TransformBinder)args.Binder;
            string xsltFile = binder.RXsltFile;
            // The overwrite check runs before WithDocument. If it throws, WithDocument is never
            // reached and no transform runs.
            StepHelper.CheckOverwrite(binder.RHtmlFile, binder.bOverwrite);
            // The check uses RHtmlFile, while Transform is given the plain HtmlFile property.
            StepHelper.WithDocument(binder, args.Context, client => client.Transform(xsltFile, binder.HtmlFile, binder.bEnableDocumentFunction,
                binder.bEnableScript, binder.bParseDtd, StepHelper.ToCollection(binder.XsltCollection)));
        }
    }
}
