/*
 * Checks that each binder keeps a step's settings through a host round trip. A step element is
 * parsed into an AmlParam using XmlAction's parameter maps, loaded into one binder, saved into a
 * fresh AmlParam, and loaded into a second binder that the test then inspects. The saved AmlParam
 * is kept in a field, so a test can also read the stored keys or ask an activity to describe the
 * step. All tests share one TaskContext, whose Action is set to an XmlAction before any round
 * trip.
 */
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using BelveNex.Host;
using BelveNex.Plugins.Aml;
using BelveNex.Plugins.Attributes;
using BelveNex.Plugins.Xml.Actions;
using BelveNex.Plugins.Xml.Activities.Xml;
using BelveNex.Plugins.Xml.Binders.Xml;
using BelveNex.Plugins.Xml.Data;
using Xunit;

namespace BelveNex.Plugins.Xml.Tests
{
    /// <summary>
    /// A step's settings as the host keeps them: read from the task, loaded, saved and loaded again.
    /// </summary>
    public class BinderTests
    {
        /// <summary>
        /// Shared by every load and save, and by the password test, which encrypts and decrypts
        /// with this same context.
        /// </summary>
        private readonly TaskContext context = new TaskContext();
        /// <summary>
        /// Replaced by each RoundTrip call with what the first binder saved, so read it right after
        /// the call it belongs to.
        /// </summary>
        private AmlParam saved;

        public BinderTests()
        {
            // Set here so that every RoundTrip loads and saves with the action already in place.
            context.Info.Action = new XmlAction();
        }

        private T RoundTrip<T>(string step) where T : GenericBinder, new()
        {
            // The reader gets XmlAction's ParameterMap attributes and the four types used for
            // child elements such as NAMESPACE, ATTRIBUTE, XSLTPARAMETER and SCHEMA.
            AmlParam p = AmlReader.ReadStep(XElement.Parse(step), typeof(XmlAction).GetCustomAttributes<ParameterMap>(),
                new[] { typeof(Data.Attribute), typeof(NameSpace), typeof(XSLTParameter), typeof(Schema) });
            T first = new T();
            first.Load(p, context);
            // Saving into an empty AmlParam means only what the binder writes reaches the second
            // load, so a key it fails to save shows up as a default.
            saved = new AmlParam();
            first.Save(saved, context);
            T second = new T();
            second.Load(saved, context);
            return second;
        }

        [Fact]
        public void OlderKeysLoadAndSaveUnderTheCurrentOnes()
        {
            // Older keys such as SESSIONNAME and XMLFILETYPE are given here, and the asserts check
            // that the values come back after the save.
            SaveBinder original = RoundTrip<SaveBinder>("<S SESSIONNAME='s' OUTPUTTYPE='file' XMLFILETYPE='original' />");
            Assert.Equal(SaveMode.Original, original.SaveMode);
            Assert.Equal("s", original.SessionName);
            // No session name is given, so the second binder reports Session1 as its session name.
            SaveBinder variable = RoundTrip<SaveBinder>("<S OUTPUTTYPE='variable' XMLFILETYPE='new' RESULTVARIABLE='x' DECODEXML='yes' />");
            Assert.Equal(SaveMode.Variable, variable.SaveMode);
            Assert.True(variable.bDecodeXml);
            Assert.Equal("Session1", variable.SessionName);

            // With VARVALUETYPE='xpathvalue', the dataset type comes back as XPath, and the given
            // ATTRNAME is read back as empty.
            NodeToDatasetBinder nodes = RoundTrip<NodeToDatasetBinder>("<S SESSION='s' XPATH='/r' VARVALUETYPE='xpathvalue' ATTRNAME='a' RESULTDATASET='d' />");
            Assert.Equal(DatasetType.XPath, nodes.datasetType);
            Assert.Equal("", nodes.AttrName);
            Assert.Equal("d", nodes.RDataset);

            // XPATH1, XPATH2 and FILEB take precedence over XPATH and FILE: the asserts expect /r,
            // /f and b.xml, not /x or a.xml.
            ImportBinder import = RoundTrip<ImportBinder>("<S SESSION='s' XPATH='/x' XPATH1='/r' XPATH2='/f' FILE='a.xml' FILEB='b.xml'><NAMESPACE PREFIX='p' URI='urn:p' /></S>");
            Assert.Equal(new[] { "/r", "/f", "b.xml", "p=urn:p" },
                new[] { import.XPath, import.XPathFile, import.ExistingFile, import.NamespaceCollection.Single().Name + "=" + import.NamespaceCollection.Single().Value });
        }

        [Fact]
        public void NewDocumentSettingsSurviveASave()
        {
            CreateSessionBinder session = RoundTrip<CreateSessionBinder>(
                "<S SESSION='s' XMLDOCUMENTFROM='newfile' FILE='n.xml' ROOTNODENAME='r' NEWVALUE='v' OVERWRITEFILE='yes' DEFAULTNAMESPACE='urn:d' DEFAULTNSPREFIX='d'>" +
                "<ATTRIBUTE NAME='id' VALUE='1' /><NAMESPACE PREFIX='p' URI='urn:p' /></S>");
            Assert.Equal(new object[] { XmlSource.NewFile, "n.xml", "r", "v", true, "urn:d", "d", "id", "p" },
                new object[] { session.XmlDocFrom, session.File, session.RootNodeName, session.RootNodeValue, session.bOverwrite,
                    session.DefaultNS, session.DefaultNSPrefix, session.AttributeCollection.Single().Name, session.NamespaceCollection.Single().Name });

            // No PROVIDER is given, and the loaded binder reports Provider.Custom.
            TransformBinder custom = RoundTrip<TransformBinder>(
                "<S XMLDOCUMENTFROM='newfile' FILE='n.xml' ROOTNODENAME='r' XSLTFILE='t.xsl' HTMLFILE='o.html' ENABLESCRIPT='yes'><XSLTPARAMETER NAME='k' VALUE='v' /><ATTRIBUTE NAME='id' VALUE='1' /></S>");
            Assert.Equal(Provider.Custom, custom.Provider);
            Assert.True(custom.bEnableScript);
            Assert.Equal("k", custom.XsltCollection.Single().Name);
            Assert.Equal("id", custom.AttributeCollection.Single().Name);
        }

        [Fact]
        public void SavedStepIsDescribedByItsProvider()
        {
            // The description is built from the saved AmlParam, not from the step text, so it
            // shows what survived the round trip.
            RoundTrip<EvaluateXPathBinder>("<S SESSION='s' XPATH='count(/r)' RESULTVARIABLE='c' />");
            Assert.Equal("Evaluate 'count(/r)' into the variable 'c' in the session 's'.", new EvaluateXPathActivity().GetStepDescription(saved));

            RoundTrip<ValidateBinder>("<S FILE='a.xml' VALIDATIONTYPE='schema'><SCHEMA FILENAME='a.xsd' /></S>");
            Assert.Equal("Validate (Schema) in the existing file 'a.xml'.", new ValidateActivity().GetStepDescription(saved));
            Assert.Equal("a.xsd", saved.GetObjects<Schema>().Single().FileName);
        }

        [Fact]
        public void PasswordIsKeptEncrypted()
        {
            // The step carries the password in the encrypted form that the binders load.
            string encrypted = context.Encrypt("secret");
            SignBinder sign = RoundTrip<SignBinder>("<S SESSION='s' SIGNUSING='keyfile' KEYPAIRFILE='k.pfx' PASSWORD='" + encrypted + "' />");
            Assert.Equal("secret", sign.Password);
            // Loading gives back the plain text, but the stored PASSWORD value is not the plain
            // text.
            Assert.NotEqual("secret", saved.GetString("PASSWORD"));

            VerifyBinder verify = RoundTrip<VerifyBinder>("<S SESSION='s' VERIFYUSING='keyfile' PUBKEYFILE='k.pfx' PASSWORD='" + encrypted + "' />");
            Assert.Equal("secret", verify.Password);
            Assert.Equal("secret", context.Decrypt(saved.GetString("PASSWORD")));

            // With no PASSWORD key, the loaded password is an empty string, not null.
            Assert.Equal("", RoundTrip<SignBinder>("<S SESSION='s' SIGNUSING='keyfile' KEYPAIRFILE='k.pri' />").Password);
        }
    }
}
