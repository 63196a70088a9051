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
        /// <summary>
        /// The Variable mode names the result variable. Every other mode names its destination,
        /// with the mode written in lower case as the middle format argument.
        /// </summary>
        public override void DescribeStep(DescribeStepArgs args)
        {
            SaveBinder binder = args.Binder as SaveBinder;
            StringBuilder builder = args.Builder;
            SaveMode saveType = binder.SaveMode;
            string destination = binder.XmlDestination;
            string variable = binder.ResultVariable;
            if (saveType == SaveMode.Variable)
                builder.Append(string.Format(R.ActivitySDXmlSaveVariable, binder.SessionName, variable));
            else
                builder.Append(string.Format(R.ActivitySDXmlSave, binder.SessionName, saveType.ToString().ToLower(), destination));

        }
    }
}
