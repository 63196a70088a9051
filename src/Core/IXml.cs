/*
 * Lists the operations an XML client offers: starting and ending a session, reading, editing,
 * creating, deleting, importing and exporting nodes, turning nodes into a dataset, transforming,
 * validating, evaluating XPath, saving, and signing or verifying.
 */
using BelveNex.Plugins.Types;
using BelveNex.Plugins.Xml.Actions;
using BelveNex.Plugins.Xml.Constructs;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace BelveNex.Plugins.Xml.Core
{
    public interface IXml
    {
        void CreateSession();

        void EndSession();

        void Save(string file, SaveMode saveMode);

        string GetInnerXml();

        void EditNode(string xPath, string attribute, string newValue, bool applyToTextNodes, EditMode editMode);

        void DeleteNode(string xPath, string attribute);

        string ReadNode(string xPath, string attribute);

        void CreateNode(CreateNodeConstruct createNode);

        DataSet GetNodeDataset(string xPath, string attribute, DatasetType datasetType);

        void ExportNode(string xPath, string file, string rootNode);

        void ImportNode(string xPath, string file, string fileXPath, NameValueCollection nameSpace);

        void Transform(string xsltFile, string htmlFile, bool enableDocumentFunction, bool enableScript,
            bool parseDtd, NameValueCollection xsltParams);

        string Validate(ValidationMode valMode, List<string> schemaFiles);

        string EvaluateXPath(string xPath);

        /// <summary>
        /// Sign and Verify each come in two forms: one takes a key file and password, the other a
        /// key container name with its KeyContainerLevel. Verify reports its outcome as a bool.
        /// </summary>
        void Sign(string keyFile, string password);

        void Sign(string keyContainer, KeyContainerLevel level);

        bool Verify(string keyFile, string password);

        bool Verify(string keyContainer, KeyContainerLevel level);
    }
}
