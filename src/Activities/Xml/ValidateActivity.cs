/*
 * Validates an XML document against a list of schema files, using the mode in the binder's
 * ValidationType. GetStepDescription names the mode, defaulting to WellForm. Execute gathers the
 * schema file names, runs the client's Validate through WithDocument and turns any returned
 * message into a step error.
 */
using BelveNex.Plugins.Xml.Binders.Xml;
using System.Linq;
using System.Collections.Generic;
using BelveNex.Plugins.Xml.Actions;
using System.Text;
using BelveNex.Resources.Plugins.Xml;

namespace BelveNex.Plugins.Xml.Activities.Xml
{
    [ActivityMetadata(
            ResourceClass = typeof(BelveNex.Resources.Plugins.Xml.R),
            LabelResource = "ActivityLabelXmlValidate",
            TitleResource = "ActivityTitleXmlValidate",
            CategoryResource = "CategoryGeneral",
            KeywordsResource = "KeywordsXmlValidate",
            HelpId = 1006815)]
    [LegacyActivity(ActionTag = "amxmlvalidation")]
    [Activity(Id = "validate", BelongsTo = typeof(XmlAction), BinderType = typeof(Binders.Xml.ValidateBinder))]
    public class ValidateActivity : ActivityInfo
    {
        public override string GetStepDescription(AmlParam p)
        {
            StringBuilder builder = new StringBuilder();

            ValidationMode validMode = p.GetEnum("VALIDATIONTYPE", ValidationMode.WellForm, false);

            // The mode is formatted through its enum name, so a step without VALIDATIONTYPE is
            // described as WellForm.
            builder.Append(string.Format(R.ActivitySDXmlValidate, validMode));
            builder.Append(Utilities.GetCustomDescription(p, GetSessionName(p)));
            return builder.ToString();
        }

        /// <summary>
        /// A non-empty result from the validator fails the step with its message.
        /// </summary>
        public override void Execute(ExecuteArgs args)
        {
            ValidateBinder binder = (ValidateBinder)args.Binder;
            // Schema file names are collected before WithDocument runs. An empty SchemaCollection
            // yields an empty list, which is still passed to Validate.
            List<string> schemaFiles = binder.SchemaCollection.Select(s => s.FileName).ToList();
            StepHelper.WithDocument(binder, args.Context, client =>
            {
                string result = client.Validate(binder.ValidationType, schemaFiles);
                // Null counts as a pass just like an empty string. The message itself becomes the
                // error detail, under the ValidationFailed code.
                if (!string.IsNullOrEmpty(result))
                    throw StepHelper.Error(XmlErrors.ValidationFailed, R.ErrorXmlValidationFailed, result);
            });
        }
    }
}
