/*
 * Holds an XPath expression, an optional attribute name and a result variable name for an action,
 * layered over the session settings of SessionControlBinder. Load and Save call the base class
 * first and then move these three values to and from the AmlParam under their keys. Only XPath and
 * ResultVariable have R-prefixed getters that throw MissingRequiredParameterException when blank,
 * so AttrName may be left empty.
 */
namespace BelveNex.Plugins.Xml.Binders.Xml
{
    public class ReadNodeBinder : SessionControlBinder
    {
        private string _XPath;
        private string _AttrName;
        private string _ResultVariable;

        const string PXPath = "XPATH";
        /// <summary>
        /// AttrName has no required getter, so a blank value is accepted by every member shown
        /// here.
        /// </summary>
        const string PAttrName = "ATTRNAME";
        public const string PResultVariable = "RESULTVARIABLE";
        #region Properties
        public string XPath
        {
            get { return _XPath; }
            set { _XPath = value; RaisePropertyChanged("XPath"); }
        }
        public string AttrName
        {
            get { return _AttrName; }
            set { _AttrName = value; RaisePropertyChanged("AttrName"); }
        }
        public string ResultVariable
        {
            get { return _ResultVariable; }
            set { _ResultVariable = value; RaisePropertyChanged("ResultVariable"); }
        }
        #endregion
        #region Required properties
        public string RXPath
        {
            get
            {
                // Null, empty and whitespace-only all fail, and the exception is given the
                // parameter key, not the property name.
                if (string.IsNullOrWhiteSpace(XPath)) throw new MissingRequiredParameterException(PXPath);
                return XPath;
            }
        }
        public string RResultVariable
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ResultVariable)) throw new MissingRequiredParameterException(PResultVariable);
                return ResultVariable;
            }
        }

        #region Override methods
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            // Each value is taken as stored with no validation; blanks surface only when a
            // required getter is read.
            XPath = p.GetString(PXPath);
            AttrName = p.GetString(PAttrName);
            ResultVariable = p.GetString(PResultVariable);
        }
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            // Blank values are skipped, so Save never writes an empty entry for these three keys.
            if (!string.IsNullOrWhiteSpace(XPath))
                p.Set(PXPath, XPath);
            if (!string.IsNullOrWhiteSpace(AttrName))
                p.Set(PAttrName, AttrName);
            if (!string.IsNullOrWhiteSpace(ResultVariable))
                p.Set(PResultVariable, ResultVariable);
        }
        #endregion
        #endregion
    }
}
