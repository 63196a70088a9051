using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using BelveNex.Plugins.Xml.Actions;
using BelveNex.Plugins.Xml.Binders.Xml;
using BelveNex.Plugins.Xml.Client;
using BelveNex.Plugins.Xml.Constructs;
using BelveNex.Plugins.Xml.Data;
using BelveNex.Resources.Plugins.Xml;

namespace BelveNex.Plugins.Xml.Activities.Xml
{
    /// <summary>
    /// What the activities share when a step runs: opening a document, finding the step's session
    /// and turning failures into the action's errors.
    /// </summary>
    public static class StepHelper
    {
        /// <summary>
        /// Runs the step's work. The host's own exceptions pass through; any other failure becomes
        /// XmlFailed with its original message.
        /// </summary>
        public static void Run(Action work)
        {
            try
            {
                work();
            }
            catch (BelveNexException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw Error(XmlErrors.XmlFailed, R.ErrorXmlFailed, ex.Message);
            }
        }

        public static ActivityException Error(XmlErrors code, string message, string detail)
        {
            return new ActivityException(code, message + " {0}", detail);
        }

        public static void CheckFileExists(string file)
        {
            if (!File.Exists(file))
                throw Error(XmlErrors.FileNotExist, R.ErrorFileNotExist, file);
        }

        /// <summary>
        /// A file that is already there may only be written with overwrite on.
        /// </summary>
        public static void CheckOverwrite(string file, bool overwrite)
        {
            if (File.Exists(file) && !overwrite)
                throw Error(XmlErrors.FileAlreadyExist, R.ErrorFileAlreadyExist, file);
        }

        public static NameValueCollection ToCollection(IEnumerable<NameValueData> items)
        {
            NameValueCollection collection = new NameValueCollection();
            foreach (NameValueData item in items)
                collection.Add(item.Name, item.Value);
            return collection;
        }

        /// <summary>
        /// Opens the document a construct describes, as create_session and custom documents do.
        /// </summary>
        public static XmlClient Open(XmlConstruct construct)
        {
            if (construct.Source == XmlSource.ExistingFile)
                CheckFileExists(construct.FileName);
            else if (construct.Source == XmlSource.NewFile)
                CheckOverwrite(construct.FileName, construct.Overwrite);
            XmlClient client = new XmlClient(construct);
            Run(client.CreateSession);
            return client;
        }

        public static XmlConstruct Construct(XmlSource source, string file, string text, bool overwrite, string rootNode, string rootNodeValue,
            string defaultNameSpace, string defaultNameSpacePrefix, IEnumerable<NameValueData> attributes, IEnumerable<NameValueData> nameSpaces)
        {
            return new XmlConstruct
            {
                Source = source,
                FileName = file,
                Text = text,
                Overwrite = overwrite,
                RootNode = rootNode,
                RootNodeValue = rootNodeValue,
                DefaultNameSpace = defaultNameSpace,
                DefaultNameSpacePrefix = defaultNameSpacePrefix,
                Attributes = ToCollection(attributes),
                NameSpace = ToCollection(nameSpaces)
            };
        }

        public static void WithSession(IContext context, string sessionName, Action<XmlClient> work)
        {
            XmlClient session = (XmlClient)context.GetSession(sessionName);
            Run(() => work(session));
        }

        /// <summary>
        /// Runs the work on the step's named session, or on its own document, which is opened from
        /// the binder's source fields and ended after the step.
        /// </summary>
        public static void WithDocument(SessionControlBinder binder, IContext context, Action<XmlClient> work)
        {
            if (binder.Provider != Provider.Custom)
            {
                WithSession(context, binder.SessionName, work);
                return;
            }
            XmlClient client = Open(Construct(binder.CreateSessionFrom, binder.File, binder.XmlText, binder.bCtrlOverwrite, binder.RootNodeName,
                binder.RootNodeValue, binder.DefaultNS, binder.DefaultNSPrefix, binder.AttributeCollection, binder.NamespaceCollection));
            try
            {
                Run(() => work(client));
            }
            finally
            {
                client.EndSession();
            }
        }
    }
}
