/*
 * Declares the XML action: its catalog metadata, the markup tag "amxml", the activity used when
 * none is chosen, and the activities and errors it exposes. The ParameterMap attribute turns a
 * SESSIONNAME parameter into SESSION, matching the two tags in Parameters. DeclareExceptions
 * builds on the base list, adding the shared framework exceptions and then one ActivityException
 * per XmlErrors code, each paired with its message from R. GetActivityOrder returns the seventeen
 * activity types, starting with CreateSessionActivity, which is also the DefaultActivity.
 */
using System;
using System.Collections.Generic;
using BelveNex.Plugins.Attributes;
using BelveNex.Plugins.Xml.Activities.Xml;
using BelveNex.Resources.Plugins.Xml;

namespace BelveNex.Plugins.Xml.Actions
{
    [ActionMetadata(
        ResourceClass = typeof(R),
        HelpId = 1006800,
        TitleResource = "ActionTitleXml",
        DescriptionResource = "ActionDescriptionXml",
        KeywordsResource = "KeywordsXml",
        Category = ActionCategory.General,
        LicenseId = "DF46A596-3F60-44C7-8DAB-63BAEBA9D788")]
    [ActionAttribute(Tag = "amxml", DefaultActivity =  typeof(CreateSessionActivity))]
    [ParameterMap(From = "SESSIONNAME", To = "SESSION")]
    public class XmlAction : ActionInfo
    {
        public override string CryptPassphrase
        {
            get
            {
                return "<crypt-passphrase>";
            }
        }

        /// <summary>
        /// The base call comes first so the inherited exceptions stay in the list. This method only
        /// appends to the list it is given.
        /// </summary>
        public override void DeclareExceptions(IList<BelveNexException> exceptions)
        {
            base.DeclareExceptions(exceptions);
            exceptions.Add(new ActionNotSupportedException());
            exceptions.Add(new MissingRequiredParameterException());
            exceptions.Add(new VariableNotFoundException());
            exceptions.Add(new VariableUpdateException());
            exceptions.Add(new SessionInUseException());
            exceptions.Add(new SessionNotFoundException());
            exceptions.Add(new DatasetPopulationException());
            // Each XmlErrors member is registered exactly once from here on. A code added to
            // XmlErrors without a line here is absent from the declared list.
            exceptions.Add(new ActivityException(XmlErrors.InvalidXPath, R.ErrorXmlInvalidXPath));
            exceptions.Add(new ActivityException(XmlErrors.NodeNotFound, R.ErrorXmlNodeNotFound));
            exceptions.Add(new ActivityException(XmlErrors.FailAsNodeExist, R.ErrorXmlFailAsNodeExist));
            exceptions.Add(new ActivityException(XmlErrors.FailAsNodeNotExist, R.ErrorXmlFailAsNodeNotExist));
            exceptions.Add(new ActivityException(XmlErrors.FileAlreadyExist, R.ErrorFileAlreadyExist));
            exceptions.Add(new ActivityException(XmlErrors.FileNotExist, R.ErrorFileNotExist));
            exceptions.Add(new ActivityException(XmlErrors.KeyContainerNotExist, R.ErrorXmlKeyContainerNotExist));
            exceptions.Add(new ActivityException(XmlErrors.ValidationFailed, R.ErrorXmlValidationFailed));
            exceptions.Add(new ActivityException(XmlErrors.VerificationFailed, R.ErrorXmlVerificationFailed));
            exceptions.Add(new ActivityException(XmlErrors.DatasetNotExist, R.ErrorXmlDatasetNotExist));
            exceptions.Add(new ActivityException(XmlErrors.XmlFailed, R.ErrorXmlFailed));
        }

        protected override Type[] GetActivityOrder()
        {
            // A new array is built on every call, so a caller may change the result without
            // affecting later calls.
            return new Type[]
            {
                typeof(CreateSessionActivity),
                typeof(EndSessionActivity),
                typeof(CreateNodeActivity),
                typeof(ReadNodeActivity),
                typeof(ExtractNodeActivity),
                typeof(EditNodeActivity),
                typeof(DeleteNodeActivity),
                typeof(NodeToDatasetActivity),
                typeof(SaveActivity),
                typeof(TransformActivity),
                typeof(ValidateActivity),
                typeof(SignActivity),
                typeof(VerifyActivity),
                typeof(ImportActivity),
                typeof(ExportActivity),
                typeof(EvaluateXPathActivity),
                typeof(DatasetToXmlActivity)
            };
        }
    }
}
