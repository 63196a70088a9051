/*
 * Turns a named dataset from the run context into an XML string and stores it in a result
 * variable; no session is involved. DescribeStep builds the one-line summary from the binder's
 * Dataset and ResultVariable. Execute uses the R-prefixed binder properties for the variable and
 * for the dataset lookup.
 */
using BelveNex.Plugins.Types;
using BelveNex.Plugins.Xml.Client;
using System.Xml;
using BelveNex.Plugins.Xml.Constructs;
using BelveNex.Plugins.Xml.Actions;
using BelveNex.Plugins.Attributes;
using BelveNex.Resources.Plugins.Xml;
using BelveNex.Plugins.Aml;
using BelveNex.Plugins.Xml.Binders.Xml;

namespace BelveNex.Plugins.Xml.Activities.Xml
{
    [ActivityMetadata(
        ResourceClass = typeof(R),
        LabelResource = "ActivityLabelXmlDatasetToXml",
        TitleResource = "ActivityTitleXmlDatasetToXml",
        CategoryResource = "CategoryGeneral",
        KeywordsResource = "KeywordsXmlDatasetToXml",
        HelpId = 1006803)]
    [LegacyActivity(ActionTag = "AMDATASETTOXML")]
    [Activity(Id = "dataset_to_xml", BelongsTo = typeof(XmlAction), BinderType = typeof(DatasetToXmlBinder))]
    public class DatasetToXmlActivity : ActivityInfo
    {
        public override void DescribeStep(DescribeStepArgs args)
        {
            DatasetToXmlBinder binder = args.Binder as DatasetToXmlBinder;

            var sb = args.Builder;

            sb.Append(string.Format(R.ActivitySDXmlDatasetToXml, binder.Dataset, binder.ResultVariable));
        }

        /// <summary>
        /// The root element is named after the dataset, with a Row element a row and a child
        /// element a column.
        /// </summary>
        public override void Execute(ExecuteArgs args)
        {
            DatasetToXmlBinder binder = (DatasetToXmlBinder)args.Binder;
            string variable = binder.RResultVariable;
            DataSet dataset = args.Context.GetDataset(binder.RDataset);
            // A missing dataset stops the step with XmlErrors.DatasetNotExist before any document
            // is built.
            if (dataset == null)
                throw StepHelper.Error(XmlErrors.DatasetNotExist, R.ErrorXmlDatasetNotExist, binder.Dataset);
            XmlDocument document = new XmlDocument();
            // EncodeLocalName turns a name into a valid XML name: a dataset named "My Data" gives
            // the root element My_x0020_Data, and column names are encoded the same way.
            XmlElement root = (XmlElement)document.AppendChild(document.CreateElement(XmlConvert.EncodeLocalName(binder.Dataset)));
            foreach (string[] row in dataset.Rows)
            {
                XmlElement rowElement = (XmlElement)root.AppendChild(document.CreateElement("Row"));
                for (int i = 0; i < dataset.Columns.Length; i++)
                    rowElement.AppendChild(document.CreateElement(XmlConvert.EncodeLocalName(dataset.Columns[i]))).InnerText = row[i];
            }
            args.Context.SetVariable(variable, document.OuterXml);
        }
    }
}
