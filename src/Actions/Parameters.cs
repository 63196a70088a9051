/*
 * Collects, as string constants, the parameter keys that the XML action's steps are read and
 * written under. Several values differ from their constant names: ParamNodeExist holds
 * "NODEWITHSAMENAMEEXISTTHEN", ParamEditMode holds "EDITNODE" and ParamDataset holds
 * "RESULTDATASET", so match stored steps by value, not by constant name. Because these are public
 * const fields, C# copies each value into every compiled caller, and some activities repeat the
 * same text as literals, so changing a value here does not change those copies.
 */
namespace BelveNex.Plugins.Xml.Actions
{
    public class Parameters
    {
        public const string ParamProvider = "PROVIDER";

        public const string ParamSaveMode = "SAVEMODE";
        
        public const string ParamXPathFile = "XPATHFILE";

        public const string ParamDatasetType = "DATASETTYPE";

        public const string ParamFile = "FILE";

        public const string ParamXsltFile = "XSLTFILE";

        public const string ParamHtmlFile = "HTMLFILE";

        public const string ParamFileA = "FILEA";

        public const string ParamFileB = "FILEB";

        /// <summary>
        /// EvaluateXPathActivity and ExportActivity read the key "XPATH" directly as a literal
        /// through AmlParam.GetString, not through this constant.
        /// </summary>
        public const string ParamXPath = "XPATH";

        public const string ParamXPath1 = "XPATH1";
        public const string ParamXPath2 = "XPATH2";
        public const string ParamXmlAttribute = "XMLATTRIBUTE";
        public const string ParamNewValue = "NEWVALUE";
        public const string ParamNewNode = "NEWNODE";
        public const string ParamInsertAsFirstChild = "INSERTASFIRSTCHILD";
        public const string ParamNodeExist = "NODEWITHSAMENAMEEXISTTHEN";
        public const string ParamAttrName = "ATTRNAME";
        public const string ParamAttrValue = "ATTRVALUE";
        public const string ParamXmlDestination = "XMLDESTINATION";
        /// <summary>
        /// The stored key is "OVERWRITEFILE", not "OVERWRITE".
        /// </summary>
        public const string ParamOverwrite = "OVERWRITEFILE";
        public const string ParamResultVariable = "RESULTVARIABLE";
        public const string ParamVarValueType = "VARVALUETYPE";
        public const string ParamValidationType = "VALIDATIONTYPE";
        public const string ParamKeyContainerName = "KEYCONTAINERNAME";
        public const string ParamKeyContainerLevel = "KEYCONTAINERLEVEL";
        public const string ParamCreateNewContainer = "CREATENEWCONTAINER";
        public const string ParamRootNodeName = "ROOTNODENAME";
        public const string ParamSignUsing = "SIGNUSING";
        public const string ParamVerifyUsing = "VERIFYUSING";
        public const string ParamKeyPairFile = "KEYPAIRFILE";
        public const string ParamPubKeyFile = "PUBKEYFILE";
        public const string ParamDataset = "RESULTDATASET";

        public const string ParamXmlDocFrom = "XMLDOCUMENTFROM";
        public const string ParamXmlFileType = "XMLFILETYPE";
        public const string ParamXmlText = "XMLTEXT";

        /// <summary>
        /// SESSION_TAG and SESSIONNAME_TAG hold the same two keys that the ParameterMap on
        /// XmlAction maps from SESSIONNAME to SESSION.
        /// </summary>
        public const string SESSION_TAG = "SESSION";

        public const string SESSIONNAME_TAG = "SESSIONNAME";

        public const string ParamOutputType = "OUTPUTTYPE";
        public const string ParamPassword = "PASSWORD";

        public const string ParamDefaultNS = "DEFAULTNAMESPACE";

        public const string ParamDefaultNSPrefix = "DEFAULTNSPREFIX";
        public const string ParamEditMode = "EDITNODE";
        public const string ParamInsertAt = "INSERTAT";
        public const string ParamSpecifiedNode = "SPECIFIEDNODE";
        public const string ParamSpecifiedNodeNotExist = "SPECIFIEDNODENOTEXIST";
        public const string ParamDecodeXml = "DECODEXML";
        public const string ParamApplyToTextNode = "APPLYTOTEXTNODE";
        public const string ParamEnableDocumentFunction = "ENABLEDOCUMENTFUNCTION";
        public const string ParamEnableScript = "ENABLESCRIPT";
        public const string ParamParseDtd = "PARSEDTD";
    }
}
