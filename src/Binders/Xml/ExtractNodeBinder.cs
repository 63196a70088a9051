/*
 * Holds an XPath expression and a result dataset name for an action, on top of the session
 * settings that SessionControlBinder manages. Load and Save first delegate to the base class and
 * then read or write the two values under their parameter keys. Code that needs a value reads it
 * through the R-prefixed getters, which reject blank values.
 */
using System.Xml.XPath;

namespace BelveNex.Plugins.Xml.Binders.Xml
{
    public class ExtractNodeBinder: SessionControlBinder
    {
        private string _XPath;
        private string _ResultDataset;

        const string PXPath = "XPATH";
        public const string PResultDataset = "RESULTDATSET";

        #region Properties
        public string XPath
        {
            get { return _XPath; }
            set { _XPath = value; RaisePropertyChanged("XPath"); }
        }

        public string ResultDataset
        {
            get { return _ResultDataset; }
            set { _ResultDataset = value; RaisePropertyChanged("ResultDataset"); }
        }
        #endregion

        #region Required properties
        public string RXPath
        {
            get
            {
                // The exception carries the parameter key rather than the property name. Null,
                // empty and whitespace-only values all count as missing.
                if (string.IsNullOrWhiteSpace(XPath)) throw new MissingRequiredParameterException(PXPath);
                return XPath;
            }

        }

        public string RResultDataset
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ResultDataset)) throw new MissingRequiredParameterException(PResultDataset);
                return ResultDataset;
            }

        }

        #region Override methods
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            // Values are copied as stored, blank ones included, with no check here. The check
            // happens only when RXPath or RResultDataset is read.
            XPath = p.GetString(PXPath);
            ResultDataset = p.GetString(PResultDataset);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            // A blank value writes no key at all, so an unset property leaves nothing behind in p.
            if(!string.IsNullOrWhiteSpace(XPath))
                p.Set(PXPath, XPath);
            if(!string.IsNullOrWhiteSpace(ResultDataset))
                p.Set(PResultDataset, ResultDataset);
            
        }
        #endregion
        #endregion
    }
}
