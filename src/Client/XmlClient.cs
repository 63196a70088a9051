using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Schema;
using System.Xml.Xsl;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;

using System.Collections.Generic;
using System.Collections.Specialized;

using BelveNex.Plugins.Types;
using BelveNex.Plugins.Xml.Core;
using BelveNex.Plugins.Xml.Constructs;
using BelveNex.Plugins.Xml.Actions;

using BelveNex.Resources.Plugins.Xml;

namespace BelveNex.Plugins.Xml.Client
{
	public class XmlClient : IXml, IDisposable
	{
		// private variables

		private XmlConstruct Construct;
		private XmlDocument Document;
		private string ValidationError;
		private XmlNamespaceManager NameSpaceManager;

		/// <summary>
		/// Initialize the client properties
		/// </summary>
		/// <param name="xmlConstruct">XmlConstruct</param>
		public XmlClient(XmlConstruct xmlConstruct)
		{
			this.Construct = xmlConstruct;
		}

		#region IXML primary

		/// <summary>
        /// Starts an XML session
		/// </summary>
		public void CreateSession()
		{
			if (Construct.Source == XmlSource.ExistingFile)
			{
				// XML is loaded from an existing XML file
				Document = new XmlDocument();
				try
				{
					Document.Load(Construct.FileName);
				}
				catch (Exception ex)
				{
					if (ex.Message.Contains("Invalid character in the given encoding"))
					{
						using (var reader = new System.IO.StreamReader(Construct.FileName, Encoding.GetEncoding("ISO-8859-1")))
						{
							Document.Load(reader);
						}
					}
					else
					{
						throw;
					}
				}
				NameSpaceManager = new XmlNamespaceManager(Document.NameTable);
				if (Construct.NameSpace != null && Construct.NameSpace.Count > 0)
				{
					for (int i = 0; i < Construct.NameSpace.Count; i++)
					{
						NameSpaceManager.AddNamespace(Construct.NameSpace.GetKey(i), Construct.NameSpace.Get(i));
					}
				}
			}
			else if (Construct.Source == XmlSource.NewFile)
			{
				// XML is loaded from a new XML file. Set root node, root node value, name spaces and attributes.
				Document = new XmlDocument();
				NameSpaceManager = new XmlNamespaceManager(Document.NameTable);
				if (!string.IsNullOrEmpty(Construct.DefaultNameSpace) && !string.IsNullOrEmpty(Construct.DefaultNameSpacePrefix))
				{
					NameSpaceManager.AddNamespace(Construct.DefaultNameSpacePrefix, Construct.DefaultNameSpace);
				}
				if (Construct.NameSpace != null && Construct.NameSpace.Count > 0)
				{
					for (int i = 0; i < Construct.NameSpace.Count; i++)
					{
						NameSpaceManager.AddNamespace(Construct.NameSpace.GetKey(i), Construct.NameSpace.Get(i));
					}
				}

				using (XmlTextWriter textWriter = new XmlTextWriter(Construct.FileName, Encoding.UTF8))
				{
					textWriter.Formatting = System.Xml.Formatting.Indented;
					textWriter.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
					string[] nodeNames = Construct.RootNode.Split(':');
					if (nodeNames.Length == 2)
					{
						textWriter.WriteStartElement(nodeNames[0], nodeNames[1], NameSpaceManager.LookupNamespace(nodeNames[0]));
					}
					else
					{
						if (!string.IsNullOrEmpty(Construct.DefaultNameSpace) && !string.IsNullOrEmpty(Construct.DefaultNameSpacePrefix))
						{
							textWriter.WriteStartElement(Construct.RootNode, Construct.DefaultNameSpace);
						}
						else
						{
							textWriter.WriteStartElement(Construct.RootNode);
						}
					}
				}

				Document.Load(Construct.FileName);
				if (!string.IsNullOrEmpty(Construct.DefaultNameSpace) && !string.IsNullOrEmpty(Construct.DefaultNameSpacePrefix))
				{
					Document.DocumentElement.SetAttribute("xmlns", Construct.DefaultNameSpace);
				}
				if (Construct.NameSpace != null && Construct.NameSpace.Count > 0)
				{
					for (int i = 0; i < Construct.NameSpace.Count; i++)
					{
						Document.DocumentElement.SetAttribute("xmlns:" + Construct.NameSpace.GetKey(i), Construct.NameSpace.Get(i));
					}
				}
				if (Construct.Attributes != null && Construct.Attributes.Count > 0)
				{
					for (int i = 0; i < Construct.Attributes.Count; i++)
					{
						string key = Construct.Attributes.GetKey(i);
						string value = Construct.Attributes.Get(i);
						string[] nodeNames = key.Split(':');
						if (nodeNames.Length == 2)
						{
							XmlAttribute xmlAttribute = Document.CreateAttribute(nodeNames[0], nodeNames[1], NameSpaceManager.LookupNamespace(nodeNames[0]));
							xmlAttribute.Value = value;
							Document.DocumentElement.Attributes.SetNamedItem(xmlAttribute);
						}
						else
						{
							XmlAttribute xmlAttribute = Document.CreateAttribute(key);
							xmlAttribute.Value = value;
							Document.DocumentElement.Attributes.SetNamedItem(xmlAttribute);
						}
					}
				}
				if (!string.IsNullOrEmpty(Construct.RootNodeValue))
				{
					try
					{
						Document.DocumentElement.InnerXml = Construct.RootNodeValue;
					}
					catch(XmlException)
					{
						Document.DocumentElement.InnerText = Construct.RootNodeValue;
					}
				}
				Document.Save(Construct.FileName);
			}
			else
			{
				// XML is loaded from a variable
				Document = new XmlDocument();
				Document.LoadXml(Construct.Text);

				// Add name spaces
				NameSpaceManager = new XmlNamespaceManager(Document.NameTable);
				if (Construct.NameSpace != null && Construct.NameSpace.Count > 0)
				{
					for (int i = 0; i < Construct.NameSpace.Count; i++)
					{
						NameSpaceManager.AddNamespace(Construct.NameSpace.GetKey(i), Construct.NameSpace.Get(i));
					}
				}
			}
		}

		/// <summary>
		/// End an XML session
		/// </summary>
		public void EndSession()
		{
			// clean out the node maps
			if (Document != null)
			{
				Document.RemoveAll();
			}
		}

		/// <summary>
        /// Save XML file to a path
		/// </summary>
		/// <param name="file">File path</param>
		/// <param name="saveMode">SaveMode</param>
		public void Save(string file, SaveMode saveMode)
		{
			if (Document != null)
			{
				string saveFile = file;
				if (saveMode == SaveMode.Original) saveFile = Construct.FileName;
				XmlWriterSettings settings = new XmlWriterSettings { Indent = true };
				using (XmlWriter writer = XmlWriter.Create(saveFile, settings))
				{
					Document.Save(writer);
				}
			}
		}

		/// <summary>
		/// Get inner XML of the XML loaded
		/// </summary>
		/// <returns></returns>
		public string GetInnerXml()
		{
			if (Document != null) return Document.InnerXml;
			return string.Empty;
		}

		#endregion

		#region IXML Edit

		/// <summary>
		/// Edit node by an attribute or a text value
		/// </summary>
		/// <param name="xPath">xPath</param>
		/// <param name="attribute">Attribute</param>
		/// <param name="newValue">newValue</param>
		/// <param name="applyToTextNodes">Apply to a text node or not</param>
		/// <param name="editMode"><see cref="EditMode"/></param>
		public void EditNode(string xPath, string attribute, string newValue, bool applyToTextNodes, EditMode editMode)
		{
			XmlNodeList nodeList = Document.SelectNodes(xPath, NameSpaceManager);
			if (nodeList.Count == 0) throw new ActivityException(XmlErrors.NodeNotFound, R.ErrorXmlNodeNotFound_f, xPath);
			foreach (XmlNode node in nodeList)
			{
				if (!string.IsNullOrEmpty(attribute))
				{
					// Edit the node by attribute
					string[] nodeNames = attribute.Split(':');
					XmlAttribute xmlAttribute;
					if (nodeNames.Length == 2)
					{
						xmlAttribute = Document.CreateAttribute(nodeNames[0], nodeNames[1], NameSpaceManager.LookupNamespace(nodeNames[0]));
					}
					else
					{
						xmlAttribute = Document.CreateAttribute(attribute);
					}
					xmlAttribute.Value = newValue;
					node.Attributes.SetNamedItem(xmlAttribute);
				}
				else
				{
					if (applyToTextNodes)
					{
						// Edit the node by inner text.
						bool isAdded = false;
						foreach (XmlNode childNode in node.ChildNodes)
						{
							if (childNode.NodeType == XmlNodeType.Text)
							{
								// assumes that there is only one text node, so makes the string
								// constructor as efficient as possible
								childNode.Value = newValue;
								isAdded = true;
							}
						}
						if (!isAdded)
						{
							XmlText textNode = Document.CreateTextNode(newValue);
							node.AppendChild(textNode);
						}
					}
					else
					{
						// Replaces all the children with the new XML substitution
						node.InnerXml = newValue;
					}
				}
				if (editMode == EditMode.First)
				{
					// Edit node mode is first. Do not edit others.
					break;
				}
			}
		}

		#endregion

		#region IXML Delete

		/// <summary>
		/// Delete a node in an XML
		/// </summary>
		/// <param name="xPath">xPath</param>
		/// <param name="attribute">Attribute</param>
		public void DeleteNode(string xPath, string attribute)
		{
			XmlNodeList nodeList = Document.SelectNodes(xPath, NameSpaceManager);
			if (nodeList.Count == 0) throw new ActivityException(XmlErrors.NodeNotFound, R.ErrorXmlNodeNotFound_f, xPath);
			foreach (XmlNode node in nodeList)
			{
				if (string.IsNullOrEmpty(attribute))
				{
					// remove an existing node
					if (node.ParentNode != null)
						node.ParentNode.RemoveChild(node);
					else
						node.RemoveAll();
				}
				else
				{
					// remove an attribute in this node, which must be existing
					string[] nodeNames = attribute.Split(':');
					if (nodeNames.Length == 2)
					{
						node.Attributes.RemoveNamedItem(nodeNames[1], NameSpaceManager.LookupNamespace(nodeNames[0]));
					}
					else
					{
						node.Attributes.RemoveNamedItem(attribute);
					}
				}
			}
		}

		#endregion

		#region IXML Read

		/// <summary>
		/// Read a node in an XML. 
		/// First matched node will be read.
		/// </summary>
		/// <param name="xPath">xPath</param>
		/// <param name="attribute">Attribute</param>
		/// <returns>Inner text from the first found node</returns>
		public string ReadNode(string xPath, string attribute)
		{
			string value = string.Empty;
			var nav = Document.CreateNavigator();
			var exp = nav.Compile(xPath);
			exp.SetContext(NameSpaceManager);
			var iterator = nav.Select(exp);
			if (iterator.Count == 0) throw new ActivityException(XmlErrors.NodeNotFound, R.ErrorXmlNodeNotFound_f, xPath);
			if (iterator.Count != 0)
			{
				iterator.MoveNext();	// only the first matched node is read
				XPathNavigator nodenav = iterator.Current.Clone();
				if (!string.IsNullOrEmpty(attribute))
				{
					string[] nodeNames = attribute.Split(':');
					if (nodeNames.Length == 2)
					{
						value = nodenav.GetAttribute(nodeNames[1], NameSpaceManager.LookupNamespace(nodeNames[0]));
					}
					else
					{
						value = nodenav.GetAttribute(attribute, string.Empty);
					}
				}
				else
				{
					value = nodenav.Value;
				}
			}
			return value;
		}

		/// <summary>
		/// Extract a node list in an XML.
		/// </summary>
		/// <param name="xPath">xPath</param>
		/// <returns>Dataset about the node list</returns>
		public DataSet ExtractNode(string xPath)
		{
			var nav = Document.CreateNavigator();
			var exp = nav.Compile(xPath);
			exp.SetContext(NameSpaceManager);
			var iterator = nav.Select(exp);
			if (iterator.Count == 0) throw new ActivityException(XmlErrors.NodeNotFound, R.ErrorXmlNodeNotFound_f, xPath);
			List<string> columns = new List<string>();
			List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();

			//foreach matched node, add as rows
			while (iterator.MoveNext())
			{
				var childNodes = iterator.Current.SelectChildren(XPathNodeType.All);
				Dictionary<string, string> row = new Dictionary<string, string>();
				while (childNodes.MoveNext())
				{
					var node = childNodes.Current;
					if (node.NodeType == XPathNodeType.Whitespace) { continue; }

					var value = iterator.Current.SelectChildren(node.LocalName, node.NamespaceURI).Count == 1 ? node.InnerXml : node.OuterXml;

					if (!columns.Contains(node.Name)) columns.Add(node.Name);

					if (!row.ContainsKey(node.Name))
						row.Add(node.Name, value);
					else
						row[node.Name] += Environment.NewLine + value;
				}

				rows.Add(row);
			}

			var dataset = new DataSet(columns.ToArray());
			foreach (var row in rows)
			{
				dataset.AddRow(columns.Select(c => row.ContainsKey(c) ? row[c] : "").ToArray());
			}
			return dataset;
		}

		#endregion

		#region IXML Create

		/// <summary>
		/// Create node
		/// </summary>
		/// <param name="createNode">CreateNodeConstruct</param>
		public void CreateNode(CreateNodeConstruct createNode)
		{
			if (!string.IsNullOrEmpty(createNode.DefaultNameSpacePrefix) && !string.IsNullOrEmpty(createNode.DefaultNameSpace))
			{
				NameSpaceManager.AddNamespace(createNode.DefaultNameSpacePrefix, createNode.DefaultNameSpace);
			}
			if (createNode.NameSpace != null && createNode.NameSpace.Count > 0)
			{
				for (int i = 0; i < createNode.NameSpace.Count; i++)
				{
					NameSpaceManager.AddNamespace(createNode.NameSpace.GetKey(i), createNode.NameSpace.Get(i));
				}
			}

			string[] nameParts = createNode.NodeName.Split(':');
			XmlElement createElement = null;
			if (nameParts.Length == 2)
			{
				createElement = Document.CreateElement(nameParts[0], nameParts[1], NameSpaceManager.LookupNamespace(nameParts[0]));
			}
			else
			{
				if (!string.IsNullOrEmpty(createNode.DefaultNameSpacePrefix) && !string.IsNullOrEmpty(createNode.DefaultNameSpace))
				{
					createElement = Document.CreateElement(createNode.NodeName, createNode.DefaultNameSpace);
				}
				else
				{
					createElement = Document.CreateElement(createNode.NodeName);
				}
			}

			if (createNode.NameSpace != null && createNode.NameSpace.Count > 0)
			{
				for (int i = 0; i < createNode.NameSpace.Count; i++)
				{
					createElement.SetAttribute("xmlns:" + createNode.NameSpace.GetKey(i), createNode.NameSpace.Get(i));
				}
			}

			if (createNode.Attributes != null && createNode.Attributes.Count > 0)
			{
				for (int i = 0; i < createNode.Attributes.Count; i++)
				{
					string key = createNode.Attributes.GetKey(i);
					string value = createNode.Attributes.Get(i);
					string[] nodeNames = key.Split(':');
					XmlAttribute xmlAttribute;
					if (nodeNames.Length == 2)
					{
						xmlAttribute = Document.CreateAttribute(nodeNames[0], nodeNames[1], NameSpaceManager.LookupNamespace(nodeNames[0]));
					}
					else
					{
						xmlAttribute = Document.CreateAttribute(key);
					}
					xmlAttribute.Value = value;
					createElement.Attributes.SetNamedItem(xmlAttribute);
				}
			}

			if (!string.IsNullOrEmpty(createNode.NodeValue))
			{
				XmlText valueNode = Document.CreateTextNode(createNode.NodeValue);
				createElement.AppendChild(valueNode);
			}

			XmlNodeList nodeList = Document.SelectNodes(createNode.XPath, NameSpaceManager);
			if (nodeList.Count == 0) throw new ActivityException(XmlErrors.NodeNotFound, R.ErrorXmlNodeNotFound_f, createNode.XPath);
			foreach (XmlNode node in nodeList)
			{
				XmlNodeList gotNodes = node.SelectNodes(createNode.NodeName, NameSpaceManager);
				if (gotNodes.Count > 0)
				{
					if (createNode.ExistMode == NodeExistMode.Fail)
					{
						throw new ActivityException(XmlErrors.FailAsNodeExist, R.ErrorXmlFailAsNodeExist_f, createNode.NodeName);
					}
					else if (createNode.ExistMode == NodeExistMode.Skip)
					{
						continue;
					}
					else if (createNode.ExistMode == NodeExistMode.Overwrite)
					{
						foreach (XmlNode gotNode in gotNodes)
						{
							gotNode.ParentNode.RemoveChild(gotNode);
						}
					}
				}

				if (createNode.InsertMode == NodeInsertMode.Beginning)
				{
					node.PrependChild(Document.ImportNode(createElement, true));
				}
				else if (createNode.InsertMode == NodeInsertMode.End)
				{
					node.AppendChild(Document.ImportNode(createElement, true));
				}
				else
				{
					XmlNodeList specifiedNodes = node.SelectNodes(createNode.SpecifiedNodeName, NameSpaceManager);
					if (specifiedNodes.Count > 0)
					{
						if (createNode.InsertMode == NodeInsertMode.Before)
						{
							node.InsertBefore(Document.ImportNode(createElement, true), specifiedNodes[0]);
						}
						else
						{
							node.InsertAfter(Document.ImportNode(createElement, true), specifiedNodes[specifiedNodes.Count - 1]);
						}
					}
					else
					{
						if (createNode.NotExistMode == NodeNotExistMode.Fail)
						{
							throw new ActivityException(XmlErrors.FailAsNodeNotExist, R.ErrorXmlFailAsNodeNotExist_f, createNode.SpecifiedNodeName);
						}
						else if (createNode.NotExistMode == NodeNotExistMode.Skip)
						{
							continue;
						}
						else if (createNode.NotExistMode == NodeNotExistMode.Insert_Beginning)
						{
							node.PrependChild(Document.ImportNode(createElement, true));
						}
						else if (createNode.NotExistMode == NodeNotExistMode.Insert_End)
						{
							node.AppendChild(Document.ImportNode(createElement, true));
						}
					}
				}
			}
		}

		#endregion

		#region IXML Misc

		/// <summary>
		/// Get a node dataset in an XML
		/// </summary>
		/// <param name="xPath">xPath</param>
		/// <param name="attribute">Attribute</param>
		/// <param name="datasetType">DatasetType</param>
		/// <returns>Dataset about the node</returns>
		public DataSet GetNodeDataset(string xPath, string attribute, DatasetType datasetType)
		{
			DataSet ds = new DataSet(new String[] { "Name", "Value", "Type" });
			var nav = Document.CreateNavigator();
			var exp = nav.Compile(xPath);
			exp.SetContext(NameSpaceManager);
			var iterator = nav.Select(exp);
			if (iterator.Count > 0)
			{
				while (iterator.MoveNext())
				{
					string val = string.Empty;
					XPathNavigator nodenav = iterator.Current.Clone();
					if (datasetType == DatasetType.Text) val = nodenav.Value;
					else if (datasetType == DatasetType.Attribute)
					{
						// Get node data by attribute
						string[] nodeNames = attribute.Split(':');
						if (nodeNames.Length == 2)
						{
							val = nodenav.GetAttribute(nodeNames[1], NameSpaceManager.LookupNamespace(nodeNames[0]));
						}
						else
						{
							val = nodenav.GetAttribute(attribute, string.Empty);
						}
					}
					else val = GetXPath(nodenav, NameSpaceManager);
					ds.Rows.Add(ds.CreateRow(new object[] { nodenav.Name, val, nodenav.NodeType }));
				}
			}
			else
			{
				throw new ActivityException(XmlErrors.NodeNotFound, R.ErrorXmlNodeNotFound_f, xPath);
			}
			return ds;
		}

		/// <summary>
		/// Export the nodes to a file
		/// </summary>
		/// <param name="xPath">xPath</param>
		/// <param name="file">File path</param>
		/// <param name="rootNode">Root node</param>
		public void ExportNode(string xPath, string file, string rootNode)
		{
			var nav = Document.CreateNavigator();
			var exp = nav.Compile(xPath);
			exp.SetContext(NameSpaceManager);
			var iterator = nav.Select(exp);
			if (iterator.Count > 0)
			{
				string xml="\n";
				while (iterator.MoveNext())
				{
					XPathNavigator nodenav = iterator.Current.Clone();
					xml += nodenav.OuterXml + "\n";
				}
				using (XmlTextWriter textWriter = new XmlTextWriter(file, Encoding.UTF8))
				{
					textWriter.Formatting = System.Xml.Formatting.Indented;
					textWriter.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
					textWriter.WriteStartElement(rootNode);
					textWriter.WriteRaw(xml);
				}
			}
			else
			{
				throw new ActivityException(XmlErrors.NodeNotFound, R.ErrorXmlNodeNotFound_f, xPath);
			}
		}

		/// <summary>
		/// Import nodes from another XML
		/// </summary>
		/// <param name="xPath">xPath</param>
		/// <param name="file">File path</param>
		/// <param name="fileXPath">File xPath</param>
		/// <param name="nameSpace">Name spaces</param>
		public void ImportNode(string xPath, string file, string fileXPath, NameValueCollection nameSpace)
		{
			XmlDocument document = new XmlDocument();
			document.Load(file);
			XmlNamespaceManager nsManager = new XmlNamespaceManager(document.NameTable);
			if (nameSpace != null && nameSpace.Count > 0)
			{
				for (int i = 0; i < nameSpace.Count; i++)
				{
					nsManager.AddNamespace(nameSpace.GetKey(i), nameSpace.Get(i));
				}
			}
			if (string.IsNullOrEmpty(xPath) && string.IsNullOrEmpty(fileXPath))
			{
				XmlNode node = Document.DocumentElement;
				XmlNode importNode = document.DocumentElement;
				node.AppendChild(Document.ImportNode(importNode, true));
			}
			else if (string.IsNullOrEmpty(xPath) && !string.IsNullOrEmpty(fileXPath))
			{
				XmlNode node = Document.DocumentElement;
				XmlNodeList nodeList = document.SelectNodes(fileXPath, nsManager);
				if (nodeList.Count != 0)
				{
					foreach (XmlNode importNode in nodeList)
					{
						node.AppendChild(Document.ImportNode(importNode, true));
					}
				}
				else
				{
					throw new ActivityException(XmlErrors.NodeNotFound, R.ErrorXmlNodeNotFound_f, fileXPath);
				}
			}
			else if (!string.IsNullOrEmpty(xPath) && string.IsNullOrEmpty(fileXPath))
			{
				XmlNode node = Document.SelectSingleNode(xPath, NameSpaceManager);
				if (node != null)
				{
					XmlNode importNode = document.DocumentElement;
					node.AppendChild(Document.ImportNode(importNode, true));
				}
				else
				{
					throw new ActivityException(XmlErrors.NodeNotFound, R.ErrorXmlNodeNotFound_f, xPath);
				}
			}
			else
			{
				XmlNode node = Document.SelectSingleNode(xPath, NameSpaceManager);
				if (node != null)
				{
					XmlNodeList nodeList = document.SelectNodes(fileXPath, nsManager);
					if (nodeList.Count != 0)
					{
						foreach (XmlNode importNode in nodeList)
						{
							node.AppendChild(Document.ImportNode(importNode, true));
						}
					}
					else
					{
						throw new ActivityException(XmlErrors.NodeNotFound, R.ErrorXmlNodeNotFound_f, fileXPath);
					}
				}
				else
				{
					throw new ActivityException(XmlErrors.NodeNotFound, R.ErrorXmlNodeNotFound_f, xPath);
				}
			}
		}

		/// <summary>
		/// XSLT transform an XML
		/// </summary>
		/// <param name="xsltFile">XSLT file path</param>
		/// <param name="htmlFile">Html file path</param>
		/// <param name="enableDocumentFunction">Enable document function</param>
		/// <param name="enableScript">Enable script</param>
		/// <param name="parseDtd">Parse dtd</param>
		/// <param name="xsltParams">Xslt parameters</param>
		public void Transform(string xsltFile, string htmlFile, bool enableDocumentFunction, bool enableScript, bool parseDtd, NameValueCollection xsltParams)
		{
			var nav = Document.CreateNavigator();
			XslCompiledTransform xslt = new XslCompiledTransform();
			if (!enableDocumentFunction && !enableScript)
			{
				if (parseDtd)
				{
					XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse, XmlResolver = null };
					using (var xr = XmlReader.Create(xsltFile, settings))
					{
						xslt.Load(xr);
					}
				}
				else
				{
					xslt.Load(xsltFile);
				}
			}
			else
			{
				if (parseDtd)
				{
					XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Parse, XmlResolver = null };
					XsltSettings xSettings = new XsltSettings(enableDocumentFunction, enableScript);
					using (var xr = XmlReader.Create(xsltFile, settings))
					{
						xslt.Load(xr, xSettings, new XmlUrlResolver());
					}
				}
				else
				{
					XsltSettings xSettings = new XsltSettings(enableDocumentFunction, enableScript);
					xslt.Load(xsltFile, xSettings, new XmlUrlResolver());
				}
			}

			XsltArgumentList args = new XsltArgumentList();
			if (xsltParams != null && xsltParams.Count > 0)
			{
				for (int i = 0; i < xsltParams.Count; i++)
				{
					args.AddParam(xsltParams.GetKey(i), string.Empty, xsltParams.Get(i));
				}
			}
			else
			{
				args = null;
			}

			XmlWriterSettings writerSettings = new XmlWriterSettings();
			writerSettings.ConformanceLevel = ConformanceLevel.Auto;
			using (XmlWriter writer = XmlWriter.Create(htmlFile, writerSettings))
			{
				xslt.Transform(nav, args, writer);
				writer.Close();
			}
		}

		/// <summary>
		/// Validate XML
		/// </summary>
		/// <param name="valMode"><see cref="ValidationMode"/></param>
		/// <param name="schemaFiles">Schema files</param>
		/// <returns>Result string</returns>
		public string Validate(ValidationMode valMode, List<string> schemaFiles)
		{
			string result = string.Empty;
			using (MemoryStream tempStream = new MemoryStream())
			{
				Document.Save(tempStream);
				tempStream.Seek(0, SeekOrigin.Begin);

				if (valMode == ValidationMode.WellForm)
				{
					using (var xreader = new XmlTextReader(tempStream))
					{
						xreader.XmlResolver = null;
						try
						{
							while (xreader.Read()) { };
						}
						catch (Exception ex)
						{
							result = ex.Message;
						}
						finally
						{
							xreader.Close();
						}
					}
				}
				else if (valMode == ValidationMode.DTD)
				{
					ValidationError = string.Empty;

					XmlReaderSettings settings = new XmlReaderSettings();
					settings.DtdProcessing = DtdProcessing.Parse;
					settings.ValidationType = ValidationType.DTD;
					settings.ValidationEventHandler += new ValidationEventHandler(settings_ValidationEventHandler);
					var xreader = XmlReader.Create(tempStream, settings, Construct.FileName);
					try
					{
						while (xreader.Read()) { };
					}
					catch (Exception ex)
					{
						result = ex.Message;
					}
					finally
					{
						xreader.Close();
					}

					if (!string.IsNullOrEmpty(ValidationError))
					{
						result = ValidationError;
					}
				}
				else if (valMode == ValidationMode.Schema)
				{
					ValidationError = string.Empty;

					XmlReader xreader = null;
					try
					{
						XmlSchemaSet schemaCol = new XmlSchemaSet();
						foreach (string s in schemaFiles)
						{
							schemaCol.Add(null, s);
						}

						XmlReaderSettings settings = new XmlReaderSettings();
						settings.ValidationType = ValidationType.Schema;
						settings.Schemas = schemaCol;
						settings.ValidationEventHandler += new ValidationEventHandler(settings_ValidationEventHandler);

						xreader = XmlReader.Create(new StringReader(this.GetInnerXml()), settings);
						while (xreader.Read()) ;
					}
					catch (Exception ex)
					{
						result = ex.Message;
					}
					finally
					{
						if (xreader != null) xreader.Close();
					}

					if (!string.IsNullOrEmpty(ValidationError))
					{
						result = ValidationError;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Evaluate a xPath in XML and return string
		/// </summary>
		/// <param name="xPath">xPath</param>
		/// <returns>Result string</returns>
		public string EvaluateXPath(string xPath)
		{
			string result;
			var nav = Document.CreateNavigator();
			var exp = nav.Compile(xPath);
			exp.SetContext(NameSpaceManager);
			object value = nav.Evaluate(exp);
			if (value != null) result = value.ToString();
			else result = string.Empty;
			return result;
		}

		/// <summary>
		/// Sign this xml contents using a PFX/DER/CER/PFX/CRT file, and add a 'Reference' element into the xml,
		/// and mark it with the 'Signature' element.
		/// </summary>
		/// <param name="keyFile">Key file</param>
		/// <param name="password">Password</param>
		public void Sign(string keyFile, string password)
		{
			if (System.IO.Path.GetExtension(keyFile).Equals(".pri"))
			{
				XmlDocument xmlRsaKey = new XmlDocument();
				xmlRsaKey.Load(keyFile);
				using (RSACryptoServiceProvider rsaKey = new RSACryptoServiceProvider())
				{
					rsaKey.FromXmlString(xmlRsaKey.InnerXml);
					SignXmlByRSA(rsaKey);
				}
			}
			else
			{
				SignXmlByCertificate(keyFile, password);
			}
		}

		/// <summary>
		/// Sign this xml contents using a keyContainer, and add a 'Reference' element into the xml,
		/// and mark it with the 'Signature' element.
		/// </summary>
		/// <param name="keyContainer">Key container</param>
		/// <param name="level"><see cref="KeyContainerLevel"/></param>
		public void Sign(string keyContainer, KeyContainerLevel level)
		{
			// Create a new CspParameters object to specify
			// a key container.
			CspParameters cspParams = new CspParameters(1);
			if (level == KeyContainerLevel.Machine) cspParams.Flags = CspProviderFlags.UseMachineKeyStore;
			cspParams.KeyContainerName = keyContainer;
			// Create a new RSA signing key and save it in the container.
			cspParams.KeyNumber = (int)KeyNumber.Signature;
			using (RSACryptoServiceProvider rsaKey = new RSACryptoServiceProvider(cspParams))
			{
				SignXmlByRSA(rsaKey);
			}
		}

		/// <summary>
		/// Verify this xml contents using a PFX/DER/CER/PFX/CRT file.
		/// </summary>
		/// <param name="keyFile">Certificate path</param>
		/// <param name="password">Password</param>
		/// <returns>Return true if the signature is verified, false if it is not verified</returns>
		public bool Verify(string keyFile, string password)
		{
			bool isVerify = false;
			if (System.IO.Path.GetExtension(keyFile).Equals(".pub"))
			{
				XmlDocument xmlRsaKey = new XmlDocument();
				xmlRsaKey.Load(keyFile);
				using (RSACryptoServiceProvider rsaKey = new RSACryptoServiceProvider())
				{
					rsaKey.FromXmlString(xmlRsaKey.InnerXml);
					isVerify = VerifyXmlByRSA(rsaKey);
				}
			}
			else
			{
				isVerify = VerifyXmlByCertificate(keyFile, password);
			}
			return isVerify;
		}

		/// <summary>
		/// Verify this xml contents using a keyContainer.
		/// </summary>
		/// <param name="keyContainer">Key container</param>
		/// <param name="level"><see cref="KeyContainerLevel"/></param>
		/// <returns>Return true if the signature is verified, false if it is not verified</returns>
		public bool Verify(string keyContainer, KeyContainerLevel level)
		{
			bool isVerify = false;
			CspParameters cspParams = new CspParameters(1);
			if (level == KeyContainerLevel.Machine) cspParams.Flags = CspProviderFlags.UseMachineKeyStore;
			cspParams.KeyContainerName = keyContainer;
			cspParams.KeyNumber = (int)KeyNumber.Signature;
			// Verifying needs the signer's key: a container that does not exist is not created.
			cspParams.Flags |= CspProviderFlags.UseExistingKey;
			RSACryptoServiceProvider existingKey;
			try
			{
				existingKey = new RSACryptoServiceProvider(cspParams);
			}
			catch (CryptographicException)
			{
				throw new ActivityException(XmlErrors.KeyContainerNotExist, R.ErrorXmlKeyContainerNotExist);
			}
			using (RSACryptoServiceProvider rsaKey = existingKey)
			{
				isVerify = VerifyXmlByRSA(rsaKey);
			}
			return isVerify;
		}
		#endregion

		#region private methods

		/// <summary>
		/// Read schema validation error
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		void settings_ValidationEventHandler(object sender, ValidationEventArgs e)
		{
			ValidationError = e.Message;
		}

		/// <summary>
		/// Get xPath from a navigator
		/// </summary>
		/// <param name="navigator">XPathNavigator</param>
		/// <param name="nsManager">XmlNamespaceManager</param>
		/// <returns>The xPath</returns>
		private static string GetXPath(XPathNavigator navigator, XmlNamespaceManager nsManager)
		{
			string retVal = string.Empty;
			string prefix = string.Empty;
			XPathExpression xExpr;
			prefix = nsManager.LookupPrefix(navigator.NamespaceURI);
			if (!string.IsNullOrEmpty(prefix)) xExpr = navigator.Compile(string.Format("./preceding-sibling::{0}:{1}", prefix, navigator.LocalName));
			else xExpr = navigator.Compile("./preceding-sibling::" + navigator.LocalName);
			xExpr.SetContext(nsManager);
			int order = navigator.Select(xExpr).Count + 1;
			if (!string.IsNullOrEmpty(prefix)) retVal = string.Format("{0}:{1}[{2}]", prefix, navigator.LocalName, order);
			else retVal = string.Format("{0}[{1}]", navigator.LocalName, order);

			while (navigator.MoveToParent())
			{
				if (!string.IsNullOrEmpty(navigator.LocalName))
				{
					prefix = nsManager.LookupPrefix(navigator.NamespaceURI);
					if (!string.IsNullOrEmpty(prefix)) xExpr = navigator.Compile(string.Format("./preceding-sibling::{0}:{1}", prefix, navigator.LocalName));
					else xExpr = navigator.Compile("./preceding-sibling::" + navigator.LocalName);
					xExpr.SetContext(nsManager);
					if (!string.IsNullOrEmpty(prefix)) retVal += string.Format(";{0}:{1}", prefix, navigator.LocalName);
					else retVal += ";" + navigator.LocalName;
					int predNum = navigator.Select(xExpr).Count + 1;
					retVal += string.Format("[{0}]", predNum);
				}
			}

			string[] parts = retVal.Split(';');
			retVal = string.Empty;
			for (int i = parts.Length - 1; i >= 0; i--)
			{
				retVal += ("/" + parts[i]);
			}
			return retVal;
		}

		/// <summary>
		/// Sign xml file using a RSA key
		/// </summary>
		/// <param name="rsaKey">RSA key</param>
		private void SignXmlByRSA(RSA rsaKey)
		{
			if (rsaKey == null)
				throw new ArgumentException("RSA is missing");
			SignedXml signedXml = new SignedXml(Document);
			signedXml.SigningKey = rsaKey;

			// Reference the whole document.
			Reference reference = new Reference();
			reference.Uri = string.Empty;

			// Add an enveloped transformation to the reference.
			XmlDsigEnvelopedSignatureTransform env = new XmlDsigEnvelopedSignatureTransform();
			reference.AddTransform(env);

			signedXml.AddReference(reference);
			signedXml.ComputeSignature();

			// Append the element to the XML document. 
			XmlElement xmlDigitalSignature = signedXml.GetXml();
			Document.DocumentElement.AppendChild(Document.ImportNode(xmlDigitalSignature, true));
		}

		/// <summary>
		/// Sign xml file using a certificate
		/// </summary>
		/// <param name="certificateFile">Certificate file path</param>
		/// <param name="password">Password for the certificate file</param>
		private void SignXmlByCertificate(string certificateFile, string password)
		{
			X509Certificate2 certificate = null;
			if (!string.IsNullOrEmpty(password)) certificate = new X509Certificate2(certificateFile, password);
			else certificate = new X509Certificate2(certificateFile);

			SignedXml signedXml = new SignedXml(Document);
			signedXml.SigningKey = certificate.PrivateKey;
			signedXml.SignedInfo.CanonicalizationMethod = SignedXml.XmlDsigC14NTransformUrl;

			// Reference the whole document.
			Reference reference = new Reference(string.Empty);
			reference.AddTransform(new XmlDsigEnvelopedSignatureTransform(false));

			signedXml.AddReference(reference);
			signedXml.ComputeSignature();

			// Append the element to the XML document. 
			XmlElement xmlDigitalSignature = signedXml.GetXml();
			Document.DocumentElement.AppendChild(Document.ImportNode(xmlDigitalSignature, true));
		}

		/// <summary>
		/// Verify the signature of an XML file using a certificate file
		/// </summary>
		/// <param name="certificateFile">Certificate file path</param>
		/// <param name="password">Password for the certificate file</param>
		/// <returns>Return true if the signature is verified, false if it is not verified</returns>
		private bool VerifyXmlByCertificate(string certificateFile, string password)
		{
			X509Certificate2 certificate = null;
			if (password != string.Empty) certificate = new X509Certificate2(certificateFile, password);
			else certificate = new X509Certificate2(certificateFile);

			SignedXml signedXml = new SignedXml(Document);
			XmlNodeList nodeList = Document.GetElementsByTagName("Signature");
			if (nodeList.Count <= 0)
			{
				throw new CryptographicException("Verification failed: No Signature was found in the document.");
			}
			if (nodeList.Count >= 2)
			{
				throw new CryptographicException("Verification failed: More that one signature was found for the document.");
			}
			signedXml.LoadXml((XmlElement)nodeList[0]);
			return signedXml.CheckSignature(certificate, true);
		}

		/// <summary>
		/// Verify the signature of an XML file using an asymmetric algorithm and 
		/// return the result.
		/// </summary>
		/// <param name="rsaKey">RSA key</param>
		/// <returns>Return true if the signature is verified, false if it is not verified.</returns>
		private bool VerifyXmlByRSA(RSA rsaKey)
		{
			if (rsaKey == null)
				throw new ArgumentException("RSA is missing");
			SignedXml signedXml = new SignedXml(Document);
			XmlNodeList nodeList = Document.GetElementsByTagName("Signature");
			if (nodeList.Count <= 0)
			{
				throw new CryptographicException("Verification failed: No Signature was found in the document.");
			}
			if (nodeList.Count >= 2)
			{
				throw new CryptographicException("Verification failed: More that one signature was found for the document.");
			}
			signedXml.LoadXml((XmlElement)nodeList[0]);
			return signedXml.CheckSignature(rsaKey);
		}

		#endregion

		#region statics

		/// <summary>
		/// Check if the XPath expression is valid
		/// </summary>
		/// <param name="xPath">xPath</param>
		public static void CheckXPath(string xPath)
		{
			try
			{
				XPathExpression.Compile(xPath);
			}
			catch (XPathException ex)
			{
				throw new ActivityException(XmlErrors.InvalidXPath, R.ErrorXmlInvalidXPath_f, ex.Message);
			}
		}

		#endregion

		/// <summary>
		/// Dispose function
		/// </summary>
		public void Dispose()
		{
			this.EndSession();
		}

	}
}
