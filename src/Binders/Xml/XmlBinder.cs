/*
 * Each class maps one XML action's settings between a stored AmlParam and properties that raise
 * change notifications, so a caller can Load a parameter set, edit the properties and Save them
 * back. Load copies keys into properties through the setters. Save writes them back and mostly
 * skips strings that are null, empty or whitespace, so absent settings stay absent. The R-prefixed
 * getters are the checked accessors: they throw MissingRequiredParameterException carrying the
 * parameter key when a value is blank. Several binders resolve a session name through
 * context.Info.Action, and some keep namespace or attribute rows as objects on the parameter set,
 * which Save clears with RemoveObjects before adding them again.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;

using BelveNex.Plugins.Xml.Data;
using BelveNex.Plugins.Xml.Actions;
using Attribute = BelveNex.Plugins.Xml.Data.Attribute;

namespace BelveNex.Plugins.Xml.Binders.Xml
{
    /// <summary>
    /// Holds an XPath, the kind of value to take (datasetType), an attribute name and a target
    /// dataset name. XPath and Dataset are checked through RXPath and RDataset. AttrName has no
    /// checked accessor, and Save writes it only when datasetType is Attribute.
    /// </summary>
    public class NodeToDatasetBinder : SessionControlBinder
    {
        private const string PXPath = "XPATH";
        private const string PDatasetType = "DATASETTYPE";
        private const string PVarValueType = "VARVALUETYPE";
        private const string PAttrName = "ATTRNAME";
        /// <summary>
        /// Public, unlike the other keys in this class; DatasetToXmlBinder declares the same key
        /// string privately.
        /// </summary>
        public const string PDataset = "RESULTDATASET";

        #region Fields
        private string _XPath;
        private DatasetType _datasetType;
        private string _AttrName;
        private string _Dataset;
        #endregion

        public NodeToDatasetBinder()
            : base()
        {
        }

        #region Visible Properties

        public string XPath
        {
            get { return _XPath; }
            set
            {
                _XPath = value;
                RaisePropertyChanged("XPath");
            }

        }

        /// <summary>
        /// Load sets this from DATASETTYPE, and VARVALUETYPE may then override it; Save uses it to
        /// decide whether ATTRNAME is written.
        /// </summary>
        public DatasetType datasetType
        {
            get { return _datasetType; }
            set
            {
                _datasetType = value;
                RaisePropertyChanged("datasetType");
            }
        }

        public string AttrName
        {
            get { return _AttrName; }
            set
            {
                _AttrName = value;
                RaisePropertyChanged("AttrName");
            }

        }

        public string Dataset
        {
            get { return _Dataset; }
            set
            {
                _Dataset = value;
                RaisePropertyChanged("Dataset");
            }

        }

        #endregion

        #region Required Properties

        /// <summary>
        /// Checked read of XPath: null, empty or whitespace such as "  " throws with the key XPATH,
        /// and any other value is returned unchanged, surrounding spaces included.
        /// </summary>
        public string RXPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(XPath))
                    throw new MissingRequiredParameterException(PXPath);

                return XPath;
            }
        }

        public string RDataset
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Dataset))
                    throw new MissingRequiredParameterException(PDataset);
                return Dataset;
            }
        }
        #endregion

        /// <summary>
        /// Reads the base settings first, then each key in turn. datasetType comes from
        /// DATASETTYPE, falling back to Text, and a VARVALUETYPE key, when present, may then
        /// override it.
        /// </summary>
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            XPath = p.GetString(PXPath);
            datasetType = p.GetEnum<DatasetType>(PDatasetType, DatasetType.Text, false);
            // VARVALUETYPE is matched case-insensitively: "AttributeValue" gives Attribute,
            // "XPATHVALUE" gives XPath, and any other text keeps what DATASETTYPE produced. Save
            // never writes VARVALUETYPE, so after a save the choice is held only in DATASETTYPE.
            if (p.Has(PVarValueType))
            {
                string val = p.GetString(PVarValueType);
                if (val.Equals("attributevalue",StringComparison.OrdinalIgnoreCase))
                    datasetType = DatasetType.Attribute;
                else if (val.Equals("xpathvalue",StringComparison.OrdinalIgnoreCase))
                    datasetType = DatasetType.XPath;
            }
            // AttrName is read whatever datasetType is, so a name can be loaded even for Text or
            // XPath.
            AttrName = p.GetString(PAttrName);
            Dataset = p.GetString(PDataset);
        }

        /// <summary>
        /// Blank XPath and Dataset are left unwritten rather than stored as empty strings, while
        /// datasetType is always written.
        /// </summary>
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            if (!string.IsNullOrWhiteSpace(XPath))
                p.Set(PXPath, XPath);
            p.Set(PDatasetType, datasetType, false);
            // ATTRNAME is written only for the Attribute type, so after switching to Text or XPath
            // this method no longer writes the attribute name.
            if (datasetType == DatasetType.Attribute)
            {
                if (!string.IsNullOrWhiteSpace(AttrName))
                   p.Set(PAttrName, AttrName);
            }
            if (!string.IsNullOrWhiteSpace(Dataset))
                p.Set(PDataset, Dataset);
        }
    }
    
    /// <summary>
    /// Settings for importing XML: an XPath, an existing file, an XPath file and namespace prefix
    /// rows. Load and Save resolve and write the session name directly through context.Info.Action.
    /// </summary>
    public class ImportBinder : GenericBinder
    {
        private const string PXPath = "XPATH";
        private const string PXPath1 = "XPATH1";
        private const string PXPath2 = "XPATH2";
        private const string PFile = "FILE";
        private const string PFileB = "FILEB";
        private const string PXPathFile = "XPATHFILE";
        
        #region Fields
        private string _XPath;
        private string _ExistingFile;
        private string _XPathFile;
        private ObservableCollection<NameValueData> _NamespaceCollection;
        #endregion
        
        public ImportBinder()
            : base()
        {
        }
        
        #region Visible Properties
        
        public string XPath
        {
            get { return _XPath; }
            set
            {
                _XPath = value;
                RaisePropertyChanged("XPath");
            }
            
        }
        
        public string ExistingFile
        {
            get { return _ExistingFile; }
            set
            {
                _ExistingFile = value;
                RaisePropertyChanged("ExistingFile");
            }
            
        }
        
        public string XPathFile
        {
            get { return _XPathFile; }
            set
            {
                _XPathFile = value;
                RaisePropertyChanged("XPathFile");
            }
            
        }
        
        /// <summary>
        /// Created empty on first read, so callers never get null. The setter raises no change
        /// notification, and assigning null only makes the next read create a fresh empty
        /// collection.
        /// </summary>
        public ObservableCollection<NameValueData> NamespaceCollection
        {
            get
            {
                if (_NamespaceCollection == null)
                    _NamespaceCollection = new ObservableCollection<NameValueData>();
                
                return _NamespaceCollection;
            }
            set
            {
                if (value != _NamespaceCollection)
                    _NamespaceCollection = value;
            }
        }
        #endregion
        
        #region Required Properties
                
        public string RXPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(XPath))
                    throw new MissingRequiredParameterException(PXPath);
                
                return XPath;
            }
        }
        #endregion
        
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            
            // Each of the three settings has two keys: XPATH1, XPATH2 and FILEB win over XPATH,
            // XPATHFILE and FILE when present. Save writes only the second group, so if an
            // alternate key is still on the parameter set it keeps priority on the next Load.
            if (p.Has(PXPath1))
                XPath = p.GetString(PXPath1);
            else
                XPath = p.GetString(PXPath);
            
            if (p.Has(PXPath2))
                XPathFile = p.GetString(PXPath2);
            else
                XPathFile = p.GetString(PXPathFile);
            
            if (p.Has(PFileB))
                ExistingFile = p.GetString(PFileB);
            else
                ExistingFile = p.GetString(PFile);
            
            // Without a stored session, SessionName takes the action's DefaultSessionName instead
            // of staying unset.
            if (context.Info.Action.HasSession(p))
                SessionName =  context.Info.Action.GetSessionName(p);
            else
                SessionName = context.Info.Action.DefaultSessionName;
            
            // Stored namespace objects become prefix/value rows in NamespaceCollection, which is
            // cleared first.
            IEnumerable<NameSpace> ns = p.GetObjects<NameSpace>();           
            // The existing collection instance is cleared and refilled rather than replaced, so
            // anything bound to it sees the change through ObservableCollection's collection
            // notifications.
            this.NamespaceCollection.Clear();
            foreach(NameSpace i in ns)
            {
                NameValueData data = new NameValueData();
                data.Name = i.Prefix;
                data.Value = i.Uri;
                this.NamespaceCollection.Add(data);
            }
        }
        
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            if (!string.IsNullOrWhiteSpace(XPath))
                p.Set(PXPath, XPath);
            if (!string.IsNullOrWhiteSpace(XPathFile))
                p.Set(PXPathFile, XPathFile);
            if (!string.IsNullOrWhiteSpace(ExistingFile))
                p.Set(PFile, ExistingFile);
            
            // Every stored object is removed before the namespaces are added again, so repeated
            // saves replace the list instead of appending to it.
            p.RemoveObjects();
            if (this.NamespaceCollection.Count > 0)
            {
                foreach (NameValueData i in NamespaceCollection)
                {
                    // Rows with an empty prefix are dropped, while a null or empty URI is still
                    // saved. For example, rows ("x", "urn:a") and ("", "urn:b") store one
                    // NameSpace with prefix x. A whitespace-only prefix passes this test, because
                    // it uses IsNullOrEmpty.
                    if (!string.IsNullOrEmpty(i.Name))
                    {
                        NameSpace ns = new NameSpace();
                        ns.Prefix = i.Name;
                        ns.Uri = i.Value;
                        p.AddObject(ns);
                    }
                }
            }
            
            // A blank session name is not written, and on Load a parameter set with no session
            // falls back to DefaultSessionName.
            if (!string.IsNullOrWhiteSpace(SessionName))
                context.Info.Action.SetSessionName(p, SessionName);
            
        }
    }

    /// <summary>
    /// Settings for exporting what an XPath selects to a destination, with an overwrite flag and a
    /// root node name. All three strings have checked accessors.
    /// </summary>
    public class ExportBinder : SessionControlBinder
    {
        private const string PXPath = "XPATH";
        private const string PXmlDestination = "XMLDESTINATION";
        private const string PExportOverwrite = "EXPORTOVERWRITEFILE";
        private const string PExportRootNodeName = "EXPORTROOTNODENAME";

        #region Fields

        private string _XPath;
        private string _XmlDestination;
        private bool _bOverwrite;
        private string _RootNodeName;
        #endregion

        public ExportBinder()
            : base()
        {
        }

        #region Visible Properties

        public string XPath
        {
            get { return _XPath; }
            set
            {
                _XPath = value;
                RaisePropertyChanged("XPath");
            }

        }

        public string XmlDestination
        {
            get { return _XmlDestination; }
            set
            {
                _XmlDestination = value;
                RaisePropertyChanged("XmlDestination");
            }

        }

        public bool bExportOverwrite
        {
            get { return _bOverwrite; }
            set
            {
                _bOverwrite = value;
                RaisePropertyChanged("bExportOverwrite");
            }
        }

        public string ExportRootNodeName
        {
            get { return _RootNodeName; }
            set
            {
                _RootNodeName = value;
                RaisePropertyChanged("ExportRootNodeName");
            }

        }
        #endregion

        #region Required Properties

        public string RXPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(XPath))
                    throw new MissingRequiredParameterException(PXPath);

                return XPath;
            }
        }

        public string RXmlDestination
        {
            get
            {
                if (string.IsNullOrWhiteSpace(XmlDestination))
                    throw new MissingRequiredParameterException(PXmlDestination);

                return XmlDestination;
            }
        }
        /// <summary>
        /// The root node name is required too, so a blank one throws with EXPORTROOTNODENAME rather
        /// than getting a default.
        /// </summary>
        public string RExportRootNodeName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ExportRootNodeName))
                    throw new MissingRequiredParameterException(PExportRootNodeName);

                return ExportRootNodeName;
            }
        }
        #endregion

        /// <summary>
        /// Each key is read straight into its property, with no alternate keys or session fallback
        /// handled in this method.
        /// </summary>
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            XPath = p.GetString(PXPath);
            XmlDestination = p.GetString(PXmlDestination);
            // A missing overwrite key reads as false, and Save passes the same false along with
            // the flag.
            bExportOverwrite = p.GetBoolean(PExportOverwrite, false);
            ExportRootNodeName = p.GetString(PExportRootNodeName);
        }

        /// <summary>
        /// Strings are written only when not blank, and the overwrite flag is always written.
        /// </summary>
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            if (!string.IsNullOrWhiteSpace(XPath))
                p.Set(PXPath, XPath);
            if (!string.IsNullOrWhiteSpace(XmlDestination))
                p.Set(PXmlDestination, XmlDestination);
            p.Set(PExportOverwrite, bExportOverwrite, false);
            if (!string.IsNullOrWhiteSpace(ExportRootNodeName))
                p.Set(PExportRootNodeName, ExportRootNodeName);
        }
    }

    /// <summary>
    /// Settings for evaluating an XPath into a named result variable.
    /// </summary>
    public class EvaluateXPathBinder : SessionControlBinder
    {
        private const string PXPath = "XPATH";
        private const string PResultVariable = "RESULTVARIABLE";

        #region Fields

        private string _XPath;
        private string _ResultVariable;
        #endregion

        public EvaluateXPathBinder()
            :base()
        {
        }

        #region Visible Properties

        public string XPath
        {
            get { return _XPath; }
            set
            {
                _XPath = value;
                RaisePropertyChanged("XPath");
            }
            
        }
        
        public string ResultVariable
        {
            get { return _ResultVariable; }
            set
            {
                _ResultVariable = value;
                RaisePropertyChanged("ResultVariable");
            }
         
        }
        
        #endregion
        
        #region Required Properties
        
        public string RXPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(XPath))
                    throw new MissingRequiredParameterException(PXPath);
                
                return XPath;
            }
        }
        
        /// <summary>
        /// Both accessors throw on blank values, but Save writes blanks as they are, so a saved
        /// blank fails only when these accessors are read.
        /// </summary>
        public string RResultVariable
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ResultVariable))
                    throw new MissingRequiredParameterException(PResultVariable);
                
                return ResultVariable;
            }
        }
        #endregion
        
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            XPath = p.GetString(PXPath);
            ResultVariable = p.GetString(PResultVariable);
        }
        
        /// <summary>
        /// Unlike the other binders, both strings are written without a blank check, so null or
        /// empty values are passed to Set as they are.
        /// </summary>
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            p.Set(PXPath, XPath);
            p.Set(PResultVariable, ResultVariable);
        }
    }

    /// <summary>
    /// Carries only the session name. Load reads it without checking HasSession or falling back to
    /// DefaultSessionName. Save writes it even when blank, so the name round-trips as it is.
    /// </summary>
    public class EndSessionBinder : GenericBinder
    {
        public EndSessionBinder()
            : base()
        {
        }

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            SessionName = context.Info.Action.GetSessionName(p);
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            context.Info.Action.SetSessionName(p, SessionName);
        }
    }

    /// <summary>
    /// Settings for editing the nodes an XPath matches: an optional attribute name, the new value,
    /// whether the text node is targeted, and an edit mode. RXPath and RNewValue are checked;
    /// AttrName has no checked accessor.
    /// </summary>
    public class EditNodeBinder : GenericBinder
    {
        private const string PXPath = "XPATH";
        private const string PAttrName = "ATTRNAME";
        private const string PNewValue = "NEWVALUE";
        private const string PApplyToTextNode = "APPLYTOTEXTNODE";
        private const string PEditMode = "EDITNODE";

        #region Fields

        private string _XPath;
        private string _AttrName;
        private string _NewValue;
        private bool _bApplyToTextNode;
        private EditMode _editMode;
        #endregion

        public EditNodeBinder()
            : base()
        {
        }

        #region Visible Properties

        public string XPath
        {
            get { return _XPath; }
            set
            {
                _XPath = value;
                RaisePropertyChanged("XPath");
            }

        }

        public string AttrName
        {
            get { return _AttrName; }
            set
            {
                _AttrName = value;
                RaisePropertyChanged("AttrName");
            }

        }

        public string NewValue
        {
            get { return _NewValue; }
            set
            {
                _NewValue = value;
                RaisePropertyChanged("NewValue");
            }

        }

        public bool bApplyToTextNode
        {
            get { return _bApplyToTextNode; }
            set
            {
                _bApplyToTextNode = value;
                RaisePropertyChanged("bApplyToTextNode");
            }
        }

        public EditMode editMode
        {
            get { return _editMode; }
            set
            {
                _editMode = value;
                RaisePropertyChanged("editMode");
            }
        }
        #endregion

        #region Required Properties

        public string RXPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(XPath))
                    throw new MissingRequiredParameterException(PXPath);

                return XPath;
            }
        }

        /// <summary>
        /// A whitespace-only NewValue also throws, so a value made only of spaces cannot pass
        /// through this accessor.
        /// </summary>
        public string RNewValue
        {
            get
            {
                if (string.IsNullOrWhiteSpace(NewValue))
                    throw new MissingRequiredParameterException(PNewValue);

                return NewValue;
            }
        }
        #endregion

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            XPath = p.GetString(PXPath);
            AttrName = p.GetString(PAttrName);
            NewValue = p.GetString(PNewValue);
            // A missing APPLYTOTEXTNODE reads as true, and a missing edit mode reads as
            // EditMode.First. The edit mode is stored under the key EDITNODE.
            bApplyToTextNode = p.GetBoolean(PApplyToTextNode, true);
            editMode = p.GetEnum<EditMode>(PEditMode, EditMode.First, false);
            
            // Without a stored session, SessionName takes the action's DefaultSessionName.
            if (context.Info.Action.HasSession(p))
                SessionName =  context.Info.Action.GetSessionName(p);
            else
                SessionName = context.Info.Action.DefaultSessionName;
        }

        /// <summary>
        /// Blank strings are skipped. The flag and the edit mode are always written, the flag with
        /// true, the same value Load uses as its default.
        /// </summary>
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            if (!string.IsNullOrWhiteSpace(XPath))
                p.Set(PXPath, XPath);
            if (!string.IsNullOrWhiteSpace(AttrName))
                p.Set(PAttrName, AttrName);
            if (!string.IsNullOrWhiteSpace(NewValue))
                p.Set(PNewValue, NewValue);
            p.Set(PApplyToTextNode, bApplyToTextNode, true);
            p.Set(PEditMode, editMode, false);
            // Unlike ImportBinder, the session name is written even when blank.
            context.Info.Action.SetSessionName(p, SessionName);
        }
    }

    /// <summary>
    /// Settings for deleting what an XPath selects, with an optional attribute name. Session
    /// handling matches EditNodeBinder, including the unconditional session write on Save.
    /// </summary>
    public class DeleteNodeBinder : GenericBinder
    {
        private const string PXPath = "XPATH";
        private const string PAttrName = "ATTRNAME";

        #region Fields
        private string _XPath;
        private string _AttrName;
        #endregion

        public DeleteNodeBinder()
            : base()
        {
        }

        #region Visible Properties

        public string XPath
        {
            get { return _XPath; }
            set
            {
                _XPath = value;
                RaisePropertyChanged("XPath");
            }

        }
        
        public string AttrName
        {
            get { return _AttrName; }
            set
            {
                _AttrName = value;
                RaisePropertyChanged("AttrName");
            }

        }
        #endregion

        #region Required Properties

        public string RXPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(XPath))
                    throw new MissingRequiredParameterException(PXPath);

                return XPath;
            }
        }
        #endregion

        /// <summary>
        /// Reads both strings and resolves the session name. AttrName may come back blank, and no
        /// accessor here rejects that.
        /// </summary>
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            XPath = p.GetString(PXPath);
            AttrName = p.GetString(PAttrName);
            if (context.Info.Action.HasSession(p))
                SessionName =  context.Info.Action.GetSessionName(p);
            else
                SessionName = context.Info.Action.DefaultSessionName;
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            if (!string.IsNullOrWhiteSpace(XPath))
                p.Set(PXPath, XPath);
            if (!string.IsNullOrWhiteSpace(AttrName))
                p.Set(PAttrName, AttrName);
            context.Info.Action.SetSessionName(p, SessionName);
        }
    }

    /// <summary>
    /// Settings for turning a named dataset into XML held in a result variable. The dataset uses
    /// the same RESULTDATASET key string as NodeToDatasetBinder.PDataset, and both names have
    /// checked accessors.
    /// </summary>
    public class DatasetToXmlBinder : GenericBinder
    {
        private const string PDataset = "RESULTDATASET";
        private const string PResultVariable = "RESULTVARIABLE";

        #region Fields
        private string _Dataset;
        private string _ResultVariable;
        #endregion

        public DatasetToXmlBinder()
            : base()
        {
        }

        #region Visible Properties

        public string Dataset
        {
            get { return _Dataset; }
            set
            {
                _Dataset = value;
                RaisePropertyChanged("Dataset");
            }

        }

        public string ResultVariable
        {
            get { return _ResultVariable; }
            set
            {
                _ResultVariable = value;
                RaisePropertyChanged("ResultVariable");
            }
        }
        #endregion

        #region Required Properties

        public string RDataset
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Dataset))
                    throw new MissingRequiredParameterException(PDataset);
                
                return Dataset;
            }
        }

        public string RResultVariable
        {
            get
            {
                if (string.IsNullOrWhiteSpace(ResultVariable))
                    throw new MissingRequiredParameterException(PResultVariable);

                return ResultVariable;
            }
        }
        #endregion

        /// <summary>
        /// Reads the two names directly, so blank values are caught only when RDataset or
        /// RResultVariable is read.
        /// </summary>
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            Dataset = p.GetString(PDataset);
            ResultVariable = p.GetString(PResultVariable);
        }

        /// <summary>
        /// Each name is written only when not blank.
        /// </summary>
        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            if (!string.IsNullOrWhiteSpace(Dataset))
                p.Set(PDataset, Dataset);
            if (!string.IsNullOrWhiteSpace(ResultVariable))
                p.Set(PResultVariable, ResultVariable);
        }
    }

    /// <summary>
    /// Settings for opening an XML session from the source chosen by XmlDocFrom, which decides
    /// which keys Load reads and Save writes. NewFile uses the file, overwrite flag, root node,
    /// default namespace and attribute rows. Every other source uses XmlText, and ExistingFile also
    /// uses the file. Namespace rows and the session name are handled for every source.
    /// </summary>
    public class CreateSessionBinder : GenericBinder
    {
        private const string PXmlDocFrom = "XMLDOCUMENTFROM";
        private const string PFile = "FILE";
        private const string POverwrite = "OVERWRITEFILE";
        private const string PRootNodeName = "ROOTNODENAME";
        private const string PNewValue = "NEWVALUE";
        private const string PDefaultNS = "DEFAULTNAMESPACE";
        private const string PDefaultNSPrefix = "DEFAULTNSPREFIX";
        private const string PXmlText = "XMLTEXT";

        #region Fields

        private XmlSource _XmlDocFrom;
        private string _File;
        private bool _bOverwrite;
        private string _RootNodeName;
        private string _RootNodeValue;
        private string _DefaultNSPrefix;
        private string _DefaultNS;
        private string _XmlText;
        /// <summary>
        /// Attribute rows for a new file, stored on the parameter set as Attribute objects next to
        /// the NameSpace objects.
        /// </summary>
        private ObservableCollection<Attribute> _AttributeCollection;
        private ObservableCollection<NameValueData> _NamespaceCollection;
        #endregion

        public CreateSessionBinder()
            : base()
        {
        }

        #region Visible Properties

        public XmlSource XmlDocFrom
        {
            get { return _XmlDocFrom; }
            set
            {
                _XmlDocFrom = value;
                RaisePropertyChanged("XmlDocFrom");
            }
        }

        public string File
        {
            get { return _File; }
            set
            {
                _File = value;
                RaisePropertyChanged("File");
            }

        }

        public bool bOverwrite
        {
            get { return _bOverwrite; }
            set
            {
                _bOverwrite = value;
                RaisePropertyChanged("bOverwrite");
            }
        }

        public string RootNodeName
        {
            get { return _RootNodeName; }
            set
            {
                _RootNodeName = value;
                RaisePropertyChanged("RootNodeName");
            }

        }
        
        public string RootNodeValue
        {
            get { return _RootNodeValue; }
            set
            {
                _RootNodeValue = value;
                RaisePropertyChanged("RootNodeValue");
            }

        }

        public string DefaultNSPrefix
        {
            get { return _DefaultNSPrefix; }
            set
            {
                _DefaultNSPrefix = value;
                RaisePropertyChanged("DefaultNSPrefix");
            }
            
        }

        public string DefaultNS
        {
            get { return _DefaultNS; }
            set
            {
                _DefaultNS = value;
                RaisePropertyChanged("DefaultNS");
            }

        }

        public string XmlText
        {
            get { return _XmlText; }
            set
            {
                _XmlText = value;
                RaisePropertyChanged("XmlText");
            }

        }

        /// <summary>
        /// Created on first read in the same way as NamespaceCollection, and the setter raises no
        /// change notification.
        /// </summary>
        public ObservableCollection<Attribute> AttributeCollection
        {
            get
            {
                if (_AttributeCollection == null)
                    _AttributeCollection = new ObservableCollection<Attribute>();

                return _AttributeCollection;
            }
            set
            {
                if (value != _AttributeCollection)
                    _AttributeCollection = value;
            }
        }
        
        public ObservableCollection<NameValueData> NamespaceCollection
        {
            get
            {
                if (_NamespaceCollection == null)
                    _NamespaceCollection = new ObservableCollection<NameValueData>();

                return _NamespaceCollection;
            }
            set
            {
                if (value != _NamespaceCollection)
                    _NamespaceCollection = value;
            }
        }
        #endregion

        #region Required Properties

        public string RFile
        {
            get
            {
                if (string.IsNullOrWhiteSpace(File))
                    throw new MissingRequiredParameterException(PFile);

                return File;
            }
        }

        public string RXmlText
        {
            get
            {
                if (string.IsNullOrWhiteSpace(XmlText))
                    throw new MissingRequiredParameterException(PXmlText);

                return XmlText;
            }
        }
        #endregion

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            // A missing XMLDOCUMENTFROM reads as ExistingFile.
            XmlDocFrom = p.GetEnum<XmlSource>(PXmlDocFrom, XmlSource.ExistingFile, false);
            // The file name is read for both file sources.
            if (XmlDocFrom == XmlSource.NewFile || XmlDocFrom == XmlSource.ExistingFile)
                File = p.GetString(PFile);

            // Only NewFile reads the overwrite flag, root node, default namespace and attributes.
            // The overwrite key is read here without an explicit default, unlike in ExportBinder.
            if (XmlDocFrom == XmlSource.NewFile)
            {
                bOverwrite = p.GetBoolean(POverwrite);
                RootNodeName = p.GetString(PRootNodeName);
                RootNodeValue = p.GetString(PNewValue);
                DefaultNS = p.GetString(PDefaultNS);
                DefaultNSPrefix = p.GetString(PDefaultNSPrefix);

                // Attribute objects are added to AttributeCollection as stored, after it is
                // cleared.
                IEnumerable<Attribute> attrs = p.GetObjects<Attribute>();
                this.AttributeCollection.Clear();
                foreach (Attribute a in attrs)
                {
                    this.AttributeCollection.Add(a);
                }
            }
            else
            {                
                // This else branch covers ExistingFile as well as every other source, so an
                // ExistingFile setup loads both File and XmlText.
                XmlText = p.GetString(PXmlText);
            }

            // Namespaces are read for every source, not only NewFile, and replace the rows from
            // any earlier Load.
            IEnumerable<NameSpace> ns = p.GetObjects<NameSpace>();
            this.NamespaceCollection.Clear();
            foreach (NameSpace i in ns)
            {
                NameValueData data = new NameValueData();
                data.Name = i.Prefix;
                data.Value = i.Uri;
                this.NamespaceCollection.Add(data);
            }

            // Without a stored session, SessionName takes the action's DefaultSessionName.
            if (context.Info.Action.HasSession(p))
                SessionName = context.Info.Action.GetSessionName(p);
            else
                SessionName = context.Info.Action.DefaultSessionName;
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            // Clearing every stored object first means the attribute and namespace objects added
            // below replace what a previous save stored, rather than adding to it.
            p.RemoveObjects();

            // Unlike most binders here, the values are passed to Set without a blank check.
            p.Set(PXmlDocFrom, XmlDocFrom, false);
            if (XmlDocFrom == XmlSource.NewFile || XmlDocFrom == XmlSource.ExistingFile)
                p.Set(PFile, File, false);

            // NewFile adds the overwrite, root node, default namespace and attribute settings on
            // top of the file name.
            if (XmlDocFrom == XmlSource.NewFile)
            {
                p.Set(POverwrite, bOverwrite, false);
                p.Set(PRootNodeName, RootNodeName, false);
                p.Set(PNewValue, RootNodeValue, false);
                p.Set(PDefaultNSPrefix, DefaultNSPrefix, false);
                p.Set(PDefaultNS, DefaultNS, false);
                if (AttributeCollection.Count > 0)
                {
                    // Attribute rows are stored as they are, with no filtering; only namespace
                    // rows are filtered by name below.
                    p.AddObjects<Attribute>(AttributeCollection);
                }
            }
            else
            {
                // This also runs for ExistingFile, so that source saves both File and XmlText.
                p.Set(PXmlText, XmlText, false);
            }

            // Namespace rows are saved for every source, matching Load, which reads them for every
            // source.
            if (this.NamespaceCollection.Count > 0)
            {
                foreach (NameValueData i in NamespaceCollection)
                {
                    // Same filter as ImportBinder: rows with an empty prefix are skipped, and rows
                    // with a whitespace prefix are kept.
                    if (!string.IsNullOrEmpty(i.Name))
                    {
                        NameSpace ns = new NameSpace();
                        ns.Prefix = i.Name;
                        ns.Uri = i.Value;
                        p.AddObject(ns);
                    }
                }
            }

            // Written only when not blank; on Load, a parameter set with no session falls back to
            // DefaultSessionName.
            if (!string.IsNullOrWhiteSpace(SessionName))
                context.Info.Action.SetSessionName(p, SessionName);
        }
    }
}
