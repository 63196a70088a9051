/*
 * Extracts the node at an XPath into a named dataset. Unlike the session-only steps, Execute goes
 * through StepHelper.WithDocument, which takes the whole binder along with the context. The result
 * of the client's ExtractNode is stored under the dataset name.
 */
using BelveNex.Plugins.Xml.Client;
using BelveNex.Plugins.Xml.Actions;
using BelveNex.Plugins.Xml.Binders.Xml;

namespace BelveNex.Plugins.Xml.Activities.Xml
{
    [ActivityMetadata(
            ResourceClass = typeof(BelveNex.Resources.Plugins.Xml.R),
            LabelResource = "ActivityLabelXmlExtractNode",
            TitleResource = "ActivityTitleXmlExtractNode",
            CategoryResource = "CategoryNode",
            KeywordsResource = "KeywordsXmlExtractNode",
            HelpId = 1006817)]
    [Activity(Id = "extract_node", BelongsTo = typeof(XmlAction), BinderType = typeof(ExtractNodeBinder))]
    public class ExtractNodeActivity : ActivityInfo
    {
        public override void DescribeStep(DescribeStepArgs args)
        {
            // The base description is written first, then the dataset and XPath clause, then
            // whatever Utilities.GetCustomDescription returns for the binder.
            base.DescribeStep(args);
            ExtractNodeBinder binder = (ExtractNodeBinder)args.Binder;
            args.Builder.Append(string.Format(BelveNex.Resources.Plugins.Xml.R.ActivitySDXmlExtractNode, binder.ResultDataset, binder.XPath));
            args.Builder.Append(Utilities.GetCustomDescription(binder));
        }

        public override void Execute(ExecuteArgs args)
        {
            ExtractNodeBinder binder = (ExtractNodeBinder)args.Binder;
            XmlClient.CheckXPath(binder.RXPath);
            // The dataset name is resolved through RResultDataset before WithDocument runs, and
            // the lambda captures it as a local.
            string dataset = binder.RResultDataset;
            StepHelper.WithDocument(binder, args.Context, client => args.Context.SetDataset(dataset, client.ExtractNode(binder.XPath)));
        }
    }
}
