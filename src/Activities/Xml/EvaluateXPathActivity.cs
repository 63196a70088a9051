/*
 * Evaluates an XPath expression against the step's XML document and stores the string result in a
 * variable. GetStepDescription reads the raw XPATH and RESULTVARIABLE parameters and adds any
 * custom description for the session.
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
        LabelResource = "ActivityLabelXmlEvaluateXPath",
        TitleResource = "ActivityTitleXmlEvaluateXPath",
        CategoryResource = "CategoryGeneral",
        KeywordsResource = "KeywordsXmlEvaluateXPath",
        HelpId = 1006807)]
    [LegacyActivity(ActionTag = "AMXMLEVALUATEXPATHEXPR")]
    [Activity(Id = "evaluate_xpath", BelongsTo = typeof(XmlAction), BinderType = typeof(EvaluateXPathBinder))]
    public class EvaluateXPathActivity : ActivityInfo
    {
        public override string GetStepDescription(AmlParam p)
    {
            StringBuilder sb = new StringBuilder();

            string xPath = p.GetString("XPATH");
            string variable = p.GetString("RESULTVARIABLE");
            sb.Append(string.Format(R.ActivitySDXmlEvaluateXPath, xPath, variable));

            sb.Append(Utilities.GetCustomDescription(p, GetSessionName(p)));

            return sb.ToString();
        }

        public override void Execute(ExecuteArgs args)
        {
            EvaluateXPathBinder binder = (EvaluateXPathBinder)args.Binder;
            // The expression is checked before WithDocument is entered, and the evaluation below
            // then uses binder.XPath rather than RXPath.
            XmlClient.CheckXPath(binder.RXPath);
            string variable = binder.RResultVariable;
            // The variable is set inside the callback, from the value that EvaluateXPath returns.
            StepHelper.WithDocument(binder, args.Context, client => args.Context.SetVariable(variable, client.EvaluateXPath(binder.XPath)));
        }
    }
}
