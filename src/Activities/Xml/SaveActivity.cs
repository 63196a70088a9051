/*
 * Writes a session's document out. It goes either into a variable as an XML string, or to a
 * destination through the client's Save with the chosen SaveMode. DescribeStep uses the variable
 * format for Variable mode. Otherwise it names the mode in lower case together with the
 * destination.
 */
using System.Net;
using BelveNex.Plugins.Xml.Actions;
using BelveNex.Plugins.Xml.Binders.Xml;
using System;
using System.Text;
using BelveNex.Resources.Plugins.Xml;

namespace BelveNex.Plugins.Xml.Activities.Xml
{
    [ActivityMetadata(
       ResourceClass = typeof(BelveNex.Resources.Plugins.Xml.R),
       LabelResource = "ActivityLabelXmlSave",
       TitleResource = "ActivityTitleXmlSave",
       CategoryResource = "CategoryGeneral",
       KeywordsResource = "KeywordsXmlSave",
       HelpId = 1006812)]
    [LegacyActivity(ActionTag = "AMXMLOUTPUT")]
    [Activity(Id = "save", BelongsTo = typeof(XmlAction), BinderType = typeof(SaveBinder))]
    public class SaveActivity : ActivityInfo
    {
        public override void DescribeStep(DescribeStepArgs args)
        {
            SaveBinder binder = args.Binder as SaveBinder;
            StringBuilder builder = args.Builder;
            SaveMode saveType = binder.SaveMode;
            string destination = binder.XmlDestination;
            string variable = binder.ResultVariable;
            // For modes other than Variable, the middle argument is the enum name lower-cased; for
            // example, SaveMode.New shows as "new".
            if (saveType == SaveMode.Variable)
                builder.Append(string.Format(R.ActivitySDXmlSaveVariable, binder.SessionName, variable));
            else
                builder.Append(string.Format(R.ActivitySDXmlSave, binder.SessionName, saveType.ToString().ToLower(), destination));

        }

        /// <summary>
        /// A variable gets the document's XML, its entities decoded when DECODEXML is on.
        /// </summary>
        public override void Execute(ExecuteArgs args)
        {
            SaveBinder binder = (SaveBinder)args.Binder;
            StepHelper.WithSession(args.Context, binder.SessionName, client =>
            {
                if (binder.SaveMode == SaveMode.Variable)
                {
                    string xml = client.GetInnerXml();
                    // With bDecodeXml on, HtmlDecode turns entities back into characters; for
                    // example, "&amp;" in the string becomes "&". With it off, the variable gets
                    // exactly what GetInnerXml returned.
                    args.Context.SetVariable(binder.RResultVariable, binder.bDecodeXml ? WebUtility.HtmlDecode(xml) : xml);
                    // Variable mode returns here, so neither the overwrite check nor Save runs for
                    // it.
                    return;
                }
                // Only New runs the overwrite check, given the destination and bOverwrite. Other
                // file modes go straight to Save.
                if (binder.SaveMode == SaveMode.New)
                    StepHelper.CheckOverwrite(binder.XmlDestination, binder.bOverwrite);
                client.Save(binder.XmlDestination, binder.SaveMode);
            });
        }
    }
}
