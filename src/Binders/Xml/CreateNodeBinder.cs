/*
 * Holds the editable settings of the create-node step and moves them to and from an AmlParam. Load
 * reads each key into a property, rebuilds the attribute and namespace lists from the parameter's
 * child objects and picks a session name. Save writes them back, leaving out blank or default
 * values. Each scalar setter raises a change notification under its own property name. The
 * R-prefixed getters are the checked reads that reject a blank XPath or node name.
 */
using BelveNex.Plugins.Xml.Actions;
using BelveNex.Plugins.Xml.Data;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace BelveNex.Plugins.Xml.Binders.Xml
{
    /// <summary>
    /// SessionName and the base Load and Save come from GenericBinder. Each override here calls the
    /// base first.
    /// </summary>
    public class CreateNodeBinder : GenericBinder
    {
        private string _XPath;

        public string XPath
        {
            get { return _XPath; }
            // The string passed to RaisePropertyChanged must match the property name for listeners
            // to react. The event is raised even when the new value equals the old one.
            set
            {
                _XPath = value;
                RaisePropertyChanged("XPath");
            }
        }

        private string _NewNode;

        public string NewNode
        {
            get { return _NewNode; }
            set
            {
                _NewNode = value;
                RaisePropertyChanged("NewNode");
            }
        }

        private string _NewValue;

        public string NewValue
        {
            get { return _NewValue; }
            set
            {
                _NewValue = value;
                RaisePropertyChanged("NewValue");
            }
        }

        /// <summary>
        /// Load sets this to Ignore when NODEWITHSAMENAMEEXISTTHEN is absent. Save writes it every
        /// time, even at that default.
        /// </summary>
        private NodeExistMode _NodeExist;

        public NodeExistMode NodeExist
        {
            get { return _NodeExist; }
            set
            {
                _NodeExist = value;
                RaisePropertyChanged("NodeExist");
            }
        }

        private string _DefaultNSPrefix;

        public string DefaultNSPrefix
        {
            get { return _DefaultNSPrefix; }
            set
            {
                _DefaultNSPrefix = value;
                RaisePropertyChanged("DefaultNSPrefix");
            }
        }

        private string _DefaultNS;

        public string DefaultNS
        {
            get { return _DefaultNS; }
            set
            {
                _DefaultNS = value;
                RaisePropertyChanged("DefaultNS");
            }
        }

        /// <summary>
        /// Load defaults this to End, and Save leaves End out. The two must agree, or a step saved
        /// at End would reload differently.
        /// </summary>
        private NodeInsertMode _InsertAt;

        public NodeInsertMode InsertAt
        {
            get { return _InsertAt; }
            set
            {
                _InsertAt = value;
                RaisePropertyChanged("InsertAt");
            }
        }

        /// <summary>
        /// Save writes this, together with SpecifiedNodeNotExist, only when InsertAt is Before or
        /// After.
        /// </summary>
        private string _SpecifiedNode;

        public string SpecifiedNode
        {
            get { return _SpecifiedNode; }
            set
            {
                _SpecifiedNode = value;
                RaisePropertyChanged("SpecifiedNode");
            }
        }

        /// <summary>
        /// Load defaults this to Skip when the key is absent.
        /// </summary>
        private NodeNotExistMode _SpecifiedNodeNotExist;

        public NodeNotExistMode SpecifiedNodeNotExist
        {
            get { return _SpecifiedNodeNotExist; }
            set
            {
                _SpecifiedNodeNotExist = value;
                RaisePropertyChanged("SpecifiedNodeNotExist");
            }
        }

        private ObservableCollection<Data.Attribute> _AttributeCollection;

        public ObservableCollection<Data.Attribute> AttributeCollection
        {
            // The collection is created on first read, so callers never get null. Assigning null
            // is allowed: the next read creates a fresh empty collection.
            get
            {
                if (_AttributeCollection == null)
                    _AttributeCollection = new ObservableCollection<Data.Attribute>();
                return _AttributeCollection;
            }
            // Unlike the scalar setters, this setter raises no change notification.
            set { if (value != _AttributeCollection) _AttributeCollection = value; }
        }

        /// <summary>
        /// Namespaces are held as name-value rows: Name is the prefix and Value is the URI. Load
        /// and Save map between these rows and NameSpace objects.
        /// </summary>
        private ObservableCollection<NameValueData> _NamespaceCollection;

        public ObservableCollection<NameValueData> NamespaceCollection
        {
            get
            {
                if (_NamespaceCollection == null)
                    _NamespaceCollection = new ObservableCollection<NameValueData>();
                return _NamespaceCollection;
            }
            set { if (value != _NamespaceCollection) _NamespaceCollection = value; }
        }

        /// <summary>
        /// Execute uses this checked read. A null, empty or whitespace-only XPath throws
        /// MissingRequiredParameterException naming the XPATH key. Any other text is returned
        /// unchanged; for example, " /a " passes with its spaces kept.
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

        /// <summary>
        /// This applies the same rule to the node name, reported under the NEWNODE key.
        /// </summary>
        public string RNewNode
        {
            get
            {
                if (string.IsNullOrWhiteSpace(NewNode))
                    throw new MissingRequiredParameterException(PNewNode);
                return NewNode;
            }
        }

        /// <summary>
        /// These parameter keys are shared by Load and Save. Renaming one stops existing steps
        /// stored under the old key from loading that value.
        /// </summary>
        private const string PXPath = "XPATH";
        private const string PNewNode = "NEWNODE";
        private const string PNewValue = "NEWVALUE";
        private const string PNodeExist = "NODEWITHSAMENAMEEXISTTHEN";
        private const string PDefaultNSPrefix = "DEFAULTNSPREFIX";
        private const string PDefaultNS = "DEFAULTNAMESPACE";
        private const string PInsertAt = "INSERTAT";
        private const string PSpecifiedNode = "SPECIFIEDNODE";
        private const string PSpecifiedNodeNotExist = "SPECIFIEDNODENOTEXIST";


        /// <summary>
        /// Base load runs first, then each scalar is read. The three enum reads fall back to
        /// Ignore, End and Skip.
        /// </summary>
        public override void Load(AmlParam p, IContext context)
        {
            base.Load(p, context);
            XPath = p.GetString(PXPath);
            NewNode = p.GetString(PNewNode);
            NewValue = p.GetString(PNewValue);
            NodeExist = p.GetEnum(PNodeExist, NodeExistMode.Ignore, false);
            DefaultNSPrefix = p.GetString(PDefaultNSPrefix);
            DefaultNS = p.GetString(PDefaultNS);
            InsertAt = p.GetEnum(PInsertAt, NodeInsertMode.End, false);
            SpecifiedNode = p.GetString(PSpecifiedNode);
            SpecifiedNodeNotExist = p.GetEnum(PSpecifiedNodeNotExist, NodeNotExistMode.Skip, false);

            var attrs = p.GetObjects<Data.Attribute>();
            // Each collection is cleared before it is refilled, so loading twice into the same
            // binder does not duplicate entries.
            AttributeCollection.Clear();
            foreach (var attr in attrs)
            {
                AttributeCollection.Add(attr);
            }

            // Stored NameSpace objects become name-value rows, with Prefix copied into Name and
            // Uri into Value.
            var ns = p.GetObjects<NameSpace>();
            NamespaceCollection.Clear();
            foreach (var item in ns)
            {
                NameValueData namespaceObject = new NameValueData();
                namespaceObject.Name = item.Prefix;
                namespaceObject.Value = item.Uri;
                NamespaceCollection.Add(namespaceObject);
            }

            // A step with no stored session gets the action's default session name.
            if (context.Info.Action.HasSession(p))
                SessionName = context.Info.Action.GetSessionName(p);
            else
                SessionName = context.Info.Action.DefaultSessionName;
        }

        public override void Save(AmlParam p, IContext context)
        {
            base.Save(p, context);

            // All child objects are cleared first, so the attributes and namespaces added at the
            // end replace the stored ones rather than adding to them.
            p.RemoveObjects();
            p.Set(PXPath, XPath);
            p.Set(PNewNode, NewNode);
            // NewValue, DefaultNSPrefix and DefaultNS are written only when they hold
            // non-whitespace text; a blank value is simply not stored.
            if (!string.IsNullOrWhiteSpace(NewValue))
                p.Set(PNewValue, NewValue);
            p.Set(PNodeExist, NodeExist);

            if (!string.IsNullOrWhiteSpace(DefaultNSPrefix))
                p.Set(PDefaultNSPrefix, DefaultNSPrefix);
            if (!string.IsNullOrWhiteSpace(DefaultNS))
                p.Set(PDefaultNS, DefaultNS);

            // End is the Load default, so it is not written; for example, Before is written and
            // End is not.
            if (InsertAt != NodeInsertMode.End)
                p.Set(PInsertAt, InsertAt);
            // When InsertAt is anything other than Before or After, neither specified-node key is
            // written. Switching a step from Before to End and saving therefore removes both keys
            // from the parameter.
            if (InsertAt == NodeInsertMode.After || InsertAt == NodeInsertMode.Before)
            {
                if (!string.IsNullOrWhiteSpace(SpecifiedNode))
                    p.Set(PSpecifiedNode, SpecifiedNode);
                // This value is written in these modes even when SpecifiedNode is blank.
                p.Set(PSpecifiedNodeNotExist, SpecifiedNodeNotExist);
            }

            // The session name is written through the action, the counterpart of the HasSession
            // and GetSessionName reads in Load.
            context.Info.Action.SetSessionName(p, SessionName);

            if (AttributeCollection.Count > 0)
            {
                // Attributes are stored as they are, while namespaces need converting back to
                // NameSpace objects below.
                p.AddObjects(AttributeCollection);
            }

            if (NamespaceCollection.Count > 0)
            {
                foreach (NameValueData namespaceObject in NamespaceCollection)
                {
                    // Rows with a null or empty Name are skipped whatever their Value. For
                    // example, the rows ("x", uri) and ("", uri) save as a single NameSpace with
                    // prefix x.
                    if (!string.IsNullOrEmpty(namespaceObject.Name))
                    {
                        NameSpace ns = new NameSpace();
                        ns.Prefix = namespaceObject.Name;
                        ns.Uri = namespaceObject.Value;
                        p.AddObject(ns);
                    }
                }
            }
        }
    }
}
