/*
 * Configures which XML document an action works on: either a named session, or a custom document
 * read from a file, created as a new file, or parsed from text. Load derives Provider from the
 * base session name and the presence of FILE or XMLTEXT, not from a stored PROVIDER value. It then
 * reads only the settings of the chosen source, turns stored namespace objects into name/value
 * pairs for editing, and resolves the session name. Save clears stored objects, writes PROVIDER
 * and either the custom source settings with namespaces or the session name. Derived binders call
 * base.Load and base.Save first and then handle their own keys.
 */
using System;
using BelveNex.Plugins.Xml.Actions;
using System.Collections.ObjectModel;
using BelveNex.Plugins.Xml.Data;

namespace BelveNex.Plugins.Xml.Binders.Xml
{
    /// <summary>
    /// Add the Session control.
    /// </summary>
    public class SessionControlBinder: GenericBinder
    {
        public SessionControlBinder()
        {
        }

        /// <summary>
        /// Provider is derived in Load rather than read back from the PROVIDER key that Save
        /// writes.
        /// </summary>
        private Provider _Provider;
        private XmlSource _CreateSessionFrom;
        private string _File;
        /// <summary>
        /// Exposed as bCtrlOverwrite, not bOverwrite.
        /// </summary>
        private bool _bOverwrite;
        private string _RootNodeName;
        private string _RootNodeValue;
        private string _DefaultNSPrefix;
        private string _DefaultNS;
        private string _XmlText;
        private ObservableCollection<Data.Attribute> _AttributeCollection;
        private ObservableCollection<NameValueData> _NamespaceCollection;

        //parameter name constant
        const string PProvider = "PROVIDER";
        const string PXmlDocFrom = "XMLDOCUMENTFROM";
        const string PFile = "FILE";
        const string PXmlText = "XMLTEXT";
        const string POverwrite = "OVERWRITEFILE";
        const string PRootNodeName = "ROOTNODENAME";
        public const string PNewValue = "NEWVALUE";
        public const string PDefaultNS = "DEFAULTNAMESPACE";
        public const string PDefaultNSPrefix = "DEFAULTNSPREFIX";
        #region Properties
        public Provider Provider
        {
            get { return _Provider; }
            set { _Provider = value; RaisePropertyChanged("Provider");}
        }
        public XmlSource CreateSessionFrom
        {
            get { return _CreateSessionFrom; }
            set { _CreateSessionFrom = value; RaisePropertyChanged("CreateSessionFrom"); }
        }
        
        public string File
        {
            get { return _File; }
            set { _File = value;RaisePropertyChanged("File"); }
        }

        public bool bCtrlOverwrite
        {
            get { return _bOverwrite; }
            set { _bOverwrite = value; RaisePropertyChanged("bCtrlOverwrite"); }
        }

        public string RootNodeName
        {
            get { return _RootNodeName; }
            set { _RootNodeName = value; RaisePropertyChanged("RootNodeName"); }
        }

        public string RootNodeValue
        {
            get { return _RootNodeValue; }
            set { _RootNodeValue = value; RaisePropertyChanged("RootNodeValue"); }
        }

        public string DefaultNSPrefix
        {
            get { return _DefaultNSPrefix; }
            set { _DefaultNSPrefix = value; RaisePropertyChanged("DefaultNSPrefix"); }
        }

        public string DefaultNS
        {
            get { return _DefaultNS; }
            set { _DefaultNS = value; RaisePropertyChanged("DefaultNS"); }
        }

        public string XmlText
        {
            get { return _XmlText; }
            set { _XmlText = value; RaisePropertyChanged("XmlText"); }
        }

        public ObservableCollection<Data.Attribute> AttributeCollection
        {
            get {
                // Created on first read so callers never see null. Assigning null drops the
                // current collection, and the next read returns a fresh empty one.
                if (_AttributeCollection == null)
                    _AttributeCollection = new ObservableCollection<Data.Attribute>();
                return _AttributeCollection;
            }
            set
            {
                // Assigning the same instance again is a no-op.
                if (value != _AttributeCollection)
                    _AttributeCollection = value;
            }
        }

        public ObservableCollection<NameValueData> NamespaceCollection
        {
            get
            {
                // Same lazy creation as AttributeCollection: never null when read.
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

        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            // SessionName here is whatever base.Load left. It is overwritten at the end of this
            // method, so the Provider choice rests on the earlier value.
            if (!String.IsNullOrWhiteSpace(SessionName))
            {
                Provider = Provider.Session_Based;
            }
            else
            {
                Provider = Provider.Custom;
            }

            CreateSessionFrom = p.GetEnum<XmlSource>(PXmlDocFrom, XmlSource.ExistingFile);
            // With neither FILE nor XMLTEXT stored there is no custom document to describe, so
            // Custom falls back to Session_Based. Custom survives only when the session name is
            // blank and at least one of those keys exists.
            if (!p.Has(PFile) && !p.Has(PXmlText))
            {
                if (Provider == Provider.Custom)
                    Provider = Provider.Session_Based;
            }

            if (Provider == Provider.Custom)
            {
                // A missing XMLDOCUMENTFROM means ExistingFile. This matches Save, which omits the
                // key for that source.
                if (CreateSessionFrom == XmlSource.ExistingFile)
                    File = p.GetString(PFile);
                else if(CreateSessionFrom == XmlSource.NewFile)
                {
                    File = p.GetString(PFile);
                    bCtrlOverwrite = p.GetBoolean(POverwrite);
                    RootNodeName = p.GetString(PRootNodeName);
                    // The root node's value is stored under the shared NEWVALUE key.
                    RootNodeValue = p.GetString(PNewValue);
                    DefaultNS = p.GetString(PDefaultNS);
                    DefaultNSPrefix = p.GetString(PDefaultNSPrefix);
#pragma warning disable CS0618 // Type or member is obsolete
                    // Cleared first so loading twice does not duplicate the attributes.
                    var attributes = p.GetObjects<Data.Attribute>();
                    AttributeCollection.Clear();
                    foreach (var attribute in attributes)
                    {
                        AttributeCollection.Add(attribute);
                    }
#pragma warning restore CS0618 // Type or member is obsolete
                }
                else
                    XmlText = p.GetString(PXmlText);
             
#pragma warning disable CS0618 // Type or member is obsolete
                // Namespaces are loaded for every custom source. Each stored prefix becomes Name
                // and each URI becomes Value, so the editor works on plain name/value pairs.
                var ns = p.GetObjects<Data.NameSpace>();
                // Cleared first so a repeated Load does not duplicate namespace entries.
                NamespaceCollection.Clear();
                foreach (var n in ns)
                {
                    var data = new Data.NameValueData();
                    data.Name = n.Prefix;
                    data.Value = n.Uri;
                    NamespaceCollection.Add(data);
                }
#pragma warning restore CS0618 // Type or member is obsolete
            }
            // Runs for both providers, so SessionName is always set after Load, using the action's
            // default when p records none.
            if (context.Info.Action.HasSession(p))
                SessionName = context.Info.Action.GetSessionName(p);
            else
                SessionName = context.Info.Action.DefaultSessionName;

        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);
            //overwrite the existing setting
            p.RemoveObjects();
            p.Set(PProvider, Provider);
            if (Provider == Provider.Custom)
            {
                // ExistingFile is the default Load assumes, so its key is left out. For example, a
                // NewFile source writes XMLDOCUMENTFROM, while an ExistingFile source writes only
                // FILE.
                if (CreateSessionFrom != XmlSource.ExistingFile)
                {
                    p.Set(PXmlDocFrom, CreateSessionFrom);
                }
                if (CreateSessionFrom == XmlSource.ExistingFile)
                {
#pragma warning disable CS0618 // Type or member is obsolete
                    p.Set(PFile, File);
#pragma warning restore CS0618 // Type or member is obsolete
                }
                else if(CreateSessionFrom == XmlSource.NewFile)
                {
                    p.Set(PFile, File);
                    p.Set(POverwrite, bCtrlOverwrite, false);
                    // A blank root node name is omitted, while the other NewFile values are always
                    // passed to Set.
                    if (!string.IsNullOrWhiteSpace(RootNodeName))
                        p.Set(PRootNodeName, RootNodeName);
                    p.Set(PNewValue, RootNodeValue, false);
                    p.Set(PDefaultNSPrefix, DefaultNSPrefix, false);
                    p.Set(PDefaultNS, DefaultNS, false);
                    if(AttributeCollection.Count > 0)
                    {
#pragma warning disable CS0618 // Type or member is obsolete
                        // Attribute objects are added only for NewFile sources, matching Load,
                        // which reads them only in that case.
                        p.AddObjects(AttributeCollection);
#pragma warning restore CS0618 // Type or member is obsolete
                    }
                    
                }
                else
                    p.Set(PXmlText, XmlText, false);
                if (NamespaceCollection.Count > 0)
                {
                    foreach (var n in NamespaceCollection)
                    {
                        // Entries with an empty prefix are skipped, so a namespace row with no
                        // name is not saved and will not come back on Load.
                        if (!String.IsNullOrEmpty(n.Name))
                        {
                            var ns = new Data.NameSpace();
                            ns.Prefix = n.Name;
                            ns.Uri = n.Value;
                            p.AddObject(ns);
                        }
                    }
                }
            }
            else
            {
                // The session name is written only for Session_Based. A Custom provider saves
                // none, and the next Load then falls back to the action's default name.
                if(!string.IsNullOrWhiteSpace(SessionName))
                    context.Info.Action.SetSessionName(p, SessionName);
            }
        }

    }
}
