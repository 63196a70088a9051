/*
 * Turns the nodes at an XPath into a dataset. GetStepDescription builds its summary from raw
 * AmlParam keys, with DATASETTYPE defaulting to Text. Execute checks the XPath and resolves the
 * dataset name. It then stores the result of the client's GetNodeDataset, called with XPath,
 * AttrName and the binder's datasetType, under that name.
 */
using BelveNex.Plugins.Xml.Client;
using BelveNex.Plugins.Xml.Actions;
using System.Text;
using BelveNex.Resources.Plugins.Xml;

namespace BelveNex.Plugins.Xml.Activities.Xml
{
    [ActivityMetadata(
            ResourceClass = typeof(BelveNex.Resources.Plugins.Xml.R),
            LabelResource = "ActivityLabelXmlNodeToDataset",
            TitleResource = "ActivityTitleXmlNodeToDataset",
            CategoryResource = "CategoryNode",
            KeywordsResource = "KeywordsXmlNodeToDataset",
            HelpId = 1006810)]
    [LegacyActivity(ActionTag = "AMXMLNODEITERATOR")]
    [Activity(Id = "node_to_dataset", BelongsTo = typeof(XmlAction), BinderType = typeof(Binders.Xml.NodeToDatasetBinder))]
    public class NodeToDatasetActivity : ActivityInfo
    {
        public override string GetStepDescription(AmlParam p)
        {
            StringBuilder builder = new StringBuilder();

            string xpath = p.GetString("XPATH");
            string resultVar = p.GetString("RESULTDATASET");
            DatasetType datasetType = p.GetEnum("DATASETTYPE", DatasetType.Text, false);
            // The argument order is result name, dataset type, XPath. The enum is formatted
            // through its ToString, so a default step shows Text.
            builder.Append(string.Format(R.ActivitySDXmlNodeToDataset, resultVar, datasetType, xpath));
            // The custom clause is appended after the main clause and is given the raw parameters
            // and the name from GetSessionName.
            builder.Append(Utilities.GetCustomDescription(p, GetSessionName(p)));
            return builder.ToString();
        }

        public override void Execute(ExecuteArgs args)
        {
            Binders.Xml.NodeToDatasetBinder binder = (Binders.Xml.NodeToDatasetBinder)args.Binder;
            XmlClient.CheckXPath(binder.RXPath);
            string dataset = binder.RDataset;
            StepHelper.WithDocument(binder, args.Context,
                client => args.Context.SetDataset(dataset, client.GetNodeDataset(binder.XPath, binder.AttrName, binder.datasetType)));
        }
    }
}
