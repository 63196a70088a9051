/*
 * Holds where and how a session's XML document is written out: to a new file, back to the
 * original, or into a variable. Load resolves SaveMode from the SAVEMODE key and then lets the
 * legacy OUTPUTTYPE and XMLFILETYPE keys override it. It also reads the destination, the result
 * variable, the two flags and the session name. Save writes SAVEMODE and then only the settings
 * that belong to the chosen mode, plus the session name when one is set.
 */
using BelveNex.Plugins.Xml.Actions;

namespace BelveNex.Plugins.Xml.Binders.Xml
{
    public class SaveBinder : GenericBinder
    {
        #region Parameter
        private SaveMode _SaveMode;
        private string _XmlDestination;
        private bool _bOverwrite;
        private bool _bDecodeXml;
        private string _ResultVariable;
        
        const string PSaveMode = "SAVEMODE";
        const string PXmlDestination = "XMLDESTINATION";
        const string POverwrite = "OVERWRITEFILE";
        const string PDecodeXml = "DECODEXML";
        const string PResultVariable = "RESULTVARIABLE";
        /// <summary>
        /// Public because the legacy output-type keys may be referenced from outside this class.
        /// Save never writes them.
        /// </summary>
        public const string POutputType = "OUTPUTTYPE";
        public const string PXmlFileType = "XMLFILETYPE";
        #endregion
        public SaveBinder()
            : base()
        {
        }
        #region Properties
        public SaveMode SaveMode
        {
            get { return _SaveMode; }
            set { _SaveMode = value; RaisePropertyChanged("SaveMode"); }
        }
        public string XmlDestination
        {
            get { return _XmlDestination; }
            set { _XmlDestination = value; RaisePropertyChanged("XmlDestination"); }
        }
        public bool bOverwrite
        {
            get { return _bOverwrite; }
            set { _bOverwrite = value; RaisePropertyChanged("bOverwrite"); }
        }
        public bool bDecodeXml
        {
            get { return _bDecodeXml; }
            set { _bDecodeXml = value; RaisePropertyChanged("bDecodeXml"); }
        }
        public string ResultVariable
        {
            get { return _ResultVariable; }
            set { _ResultVariable = value; RaisePropertyChanged("ResultVariable"); }
        }
        #endregion

        #region Required properties
        public string RResultVariable
        {
            get
            {
                // Null, empty and whitespace-only all count as missing, and the exception reports
                // the parameter key.
                if (string.IsNullOrWhiteSpace(ResultVariable)) throw new MissingRequiredParameterException(PResultVariable);
                return ResultVariable;
            }
        }
        #region Override methods
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            //get in old way.
            SaveMode = p.GetEnum<SaveMode>(PSaveMode, SaveMode.New);
            var type = p.GetString(POutputType);
            var xmlfileType = p.GetString(PXmlFileType);
            // Comparisons ignore case. For example, OUTPUTTYPE "File" with XMLFILETYPE "ORIGINAL"
            // yields Original, whatever SAVEMODE held. A "file" type with any other XMLFILETYPE
            // keeps the SAVEMODE value.
            if (type.Equals("file", System.StringComparison.OrdinalIgnoreCase))
            {
                if (xmlfileType.Equals("new", System.StringComparison.OrdinalIgnoreCase))
                    SaveMode = Actions.SaveMode.New;
                if (xmlfileType.Equals("original", System.StringComparison.OrdinalIgnoreCase))
                    SaveMode = Actions.SaveMode.Original;
            }
            // The "variable" type forces Variable regardless of XMLFILETYPE. Any other type value
            // leaves SaveMode as SAVEMODE gave it.
            if (type.Equals("variable", System.StringComparison.OrdinalIgnoreCase))
            {
                SaveMode = Actions.SaveMode.Variable;
            }

            // All four values are read whatever the mode, so switching modes in the editor keeps
            // their previous contents.
            XmlDestination = p.GetString(PXmlDestination);
            ResultVariable = p.GetString(PResultVariable);
            bOverwrite = p.GetBoolean(POverwrite, false);
            bDecodeXml = p.GetBoolean(PDecodeXml, false);
            // When the action has no session recorded in p, the action's default session name is
            // used, so SessionName is always assigned here.
            if (context.Info.Action.HasSession(p))
                SessionName = context.Info.Action.GetSessionName(p);
            else
                SessionName = context.Info.Action.DefaultSessionName;
        }
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            // SAVEMODE is always written, so a reloaded parameter resolves through the new key
            // unless legacy keys are also present.
            p.Set(PSaveMode, SaveMode, false);
            // Only New writes the destination and overwrite flag, and only Variable writes the
            // result variable and decode flag. Original writes neither pair.
            if (SaveMode == SaveMode.New)
            {
                if (!string.IsNullOrWhiteSpace(XmlDestination))
                    p.Set(PXmlDestination, XmlDestination);
                p.Set(POverwrite, bOverwrite, false);
            }
            else if (SaveMode == SaveMode.Variable)
            {
                if (!string.IsNullOrWhiteSpace(ResultVariable))
                    p.Set(PResultVariable, ResultVariable);
                p.Set(PDecodeXml, bDecodeXml, false);
            }
            // A blank session name is not written, and the next Load then falls back to the
            // action's default session name.
            if (!string.IsNullOrWhiteSpace(SessionName))
                context.Info.Action.SetSessionName(p, SessionName);
        }
        #endregion
        #endregion //override method
    }
}
