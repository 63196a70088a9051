/*
 * Holds the settings for transforming a session's XML document with an XSLT stylesheet into an
 * output file. These are the stylesheet path, three processing switches (document function,
 * script, DTD parsing), the output path, an overwrite flag and a list of XSLT parameters. Load and
 * Save run the base class first and then move every value, each time, under its key. The XSLT
 * parameters travel as objects attached to the AmlParam. On Save they are added after base.Save
 * has cleared stored objects, so they replace any earlier set. Code that runs the transform reads
 * the two paths through the R-prefixed getters, which throw when a path is blank.
 */
using System.Collections.ObjectModel;
using BelveNex.Plugins.Xml.Data;
namespace BelveNex.Plugins.Xml.Binders.Xml
{
    public class TransformBinder :SessionControlBinder
    {
        #region Parameter
            private string _XsltFile;
            private bool _bEnableDocumentFunction;
            private bool _bEnableScript;
            private bool _bParseDtd;
            private string _HtmlFile;
            private bool _bOverwrite;
            /// <summary>
            /// Read through XsltCollection, which creates it on first use.
            /// </summary>
            private ObservableCollection<XSLTParameter> _XsltCollection;

            /// <summary>
            /// All keys are public here, so other code may read these settings by key directly.
            /// </summary>
            public const string PXsltFile = "XSLTFILE";
            public const string PEnableDocumentFunction = "ENABLEDOCUMENTFUNCTION";
            public const string PEnableScript = "ENABLESCRIPT";
            public const string PParseDtd = "PARSEDTD";
            public const string PHtmlFile = "HTMLFILE";
            public const string POverwrite = "OVERWRITEFILE";
        #endregion
        #region Properties

            public string XsltFile
            {
                get { return _XsltFile; }
                set { _XsltFile = value; RaisePropertyChanged("XsltFile"); }
            }

            public bool bEnableDocumentFunction
            {
                get { return _bEnableDocumentFunction; }
                set { _bEnableDocumentFunction = value; RaisePropertyChanged("bEnableDocumentFunction"); }
            }

            public bool bEnableScript
            {
                get { return _bEnableScript; }
                set { _bEnableScript = value; RaisePropertyChanged("bEnableScript"); }
            }

            public bool bParseDtd
            {
                get { return _bParseDtd; }
                set { _bParseDtd = value; RaisePropertyChanged("bParseDtd"); }
            }

            public string HtmlFile
            {
                get { return _HtmlFile; }
                set { _HtmlFile = value; RaisePropertyChanged("HtmlFile"); }
            }

            public bool bOverwrite
            {
                get { return _bOverwrite; }
                set { _bOverwrite = value; RaisePropertyChanged("bOverwrite"); }
            }

            public ObservableCollection<XSLTParameter> XsltCollection
            {
                get
                {
                    // Created on first read so callers never see null. Assigning null drops the
                    // list, and the next read returns a new empty one.
                    if (_XsltCollection == null)
                        _XsltCollection = new ObservableCollection<XSLTParameter>();
                    return _XsltCollection;
                }
                set
                {
                    // Assigning the same instance is ignored.
                    if (value != _XsltCollection)
                        _XsltCollection = value;
                }
            }

        #endregion

        #region Required properties

            public string RXsltFile
            {
                get
                {
                    // Null, empty and whitespace-only paths all fail, and the exception names the
                    // XSLTFILE key.
                    if (string.IsNullOrWhiteSpace(XsltFile)) throw new MissingRequiredParameterException(PXsltFile);
                    return XsltFile;
                }
            }

            

            public string RHtmlFile
            {
                get
                {
                    // Same rule for the output path, reported under HTMLFILE.
                    if (string.IsNullOrWhiteSpace(HtmlFile)) throw new MissingRequiredParameterException(PHtmlFile);
                    return HtmlFile;
                }
            }
        #endregion

            public override void Load(AmlParam p, IContext context)
            {
                base.Load(p, context);
                // Every value is read regardless of the switches. Only the paths are checked
                // later, by the R-prefixed getters.
                XsltFile = p.GetString(PXsltFile);
                bEnableDocumentFunction = p.GetBoolean(PEnableDocumentFunction);
                bEnableScript = p.GetBoolean(PEnableScript);
                bParseDtd = p.GetBoolean(PParseDtd);
                HtmlFile = p.GetString(PHtmlFile);
                bOverwrite = p.GetBoolean(POverwrite);
#pragma warning disable CS0618 // Type or member is obsolete
                // Cleared first so loading twice does not duplicate parameters.
                var parameters = p.GetObjects<Data.XSLTParameter>();
#pragma warning restore CS0618 // Type or member is obsolete
                // The same collection instance is refilled rather than replaced, so anything bound
                // to XsltCollection keeps tracking it.
                XsltCollection.Clear();
                foreach (var parameter in parameters)
                {
                    XsltCollection.Add(parameter);
                }
            }

            public override void Save(AmlParam p, IContext context)
            {
                base.Save(p, context);
                // Unlike the other binders, Save writes every value, blank or false included, with
                // no condition.
                p.Set(PXsltFile, XsltFile, false);
                p.Set(PEnableDocumentFunction, bEnableDocumentFunction, false);
                p.Set(PEnableScript, bEnableScript, false);
                p.Set(PParseDtd, bParseDtd, false);
                p.Set(PHtmlFile, HtmlFile, false);
                p.Set(POverwrite, bOverwrite,false);
                // An empty list adds nothing. Because base.Save cleared stored objects first, an
                // empty list also means no parameters remain in p.
                if (XsltCollection.Count > 0)
                {
#pragma warning disable CS0618 // Type or member is obsolete
                    p.AddObjects(XsltCollection);
#pragma warning restore CS0618 // Type or member is obsolete
                }
                   
            }
    }
}
