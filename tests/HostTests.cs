using System.IO;
using System.Linq;
using BelveNex.Host;
using BelveNex.Plugins.Xml.Actions;
using Xunit;

namespace BelveNex.Plugins.Xml.Tests
{
    /// <summary>
    /// What the host reads off the plug-in: its listing, step descriptions and stored settings.
    /// </summary>
    public class HostTests
    {
        [Fact]
        public void ListingShowsGroupTitleActivityOrderAndErrors()
        {
            StringWriter output = new StringWriter();
            new TaskRunner(new[] { typeof(XmlPlugin).Assembly }, output).List();
            string[] lines = output.ToString().Split('\n').Select(l => l.TrimEnd('\r')).ToArray();

            Assert.Equal("Group: XML", lines[0]);
            Assert.Equal("Action: XML (amxml)", lines[1]);
            Assert.Equal(new[] { "create_session", "end_session", "create_node", "read_node", "extract_node", "edit_node",
                "delete_node", "node_to_dataset", "save", "transform", "validate", "sign", "verify", "import", "export",
                "evaluate_xpath", "dataset_to_xml" }, lines.Skip(2).Take(17).Select(l => l.Split('(', ')')[1]));
            Assert.Equal("  Create session (create_session)", lines[2]);
            Assert.Contains("  28024 The XPath expression is not valid.", lines);
            Assert.Contains("  1001 A required parameter is missing.", lines);
            foreach (int code in System.Enum.GetValues(typeof(XmlErrors)))
                Assert.Single(lines, l => l.StartsWith("  " + code + " "));
        }

        [Fact]
        public void EachActivityDescribesTheStepAsWritten()
        {
            using (TaskFolder task = new TaskFolder())
            {
                Assert.Equal(0, task.Run(@"
<AMXML SESSION='s' FILE='a.xml' />
<AMXML ACTIVITY='create_session' SESSION='s' XMLDOCUMENTFROM='newfile' FILE='n.xml' ROOTNODENAME='r' />
<AMXMLSTARTSESSION SESSIONNAME='t' XMLDOCUMENTFROM='text' XMLTEXT='&lt;r/&gt;' />
<AMXMLENDSESSION SESSIONNAME='s' />
<AMXMLCREATENODE SESSION='s' XPATH='/r' NEWNODE='b' />
<AMXML ACTIVITY='create_node' SESSION='s' XPATH='/r' NEWNODE='b' NEWVALUE='v' />
<AMXMLREADNODE SESSIONNAME='s' XPATH='/r/b' RESULTVARIABLE='v' />
<AMXMLREADNODE FILE='a.xml' XPATH='/r/b' RESULTVARIABLE='v' />
<AMXML ACTIVITY='extract_node' SESSION='s' XPATH='/r/b' RESULTDATSET='d' />
<AMXML ACTIVITY='extract_node' XMLDOCUMENTFROM='text' XMLTEXT='&lt;r/&gt;' XPATH='/r' RESULTDATSET='d' />
<AMXMLEDITNODE SESSION='s' XPATH='/r/b' NEWVALUE='w' />
<AMXMLDELETENODE SESSION='s' XPATH='/r/b' />
<AMXMLNODEITERATOR PROVIDER='session_based' SESSION='s' XPATH='/r/b' RESULTDATASET='d' DATASETTYPE='attribute' />
<AMXMLNODEITERATOR XMLDOCUMENTFROM='newfile' FILE='n.xml' XPATH='/r' RESULTDATASET='d' />
<AMXMLOUTPUT SESSION='s' SAVEMODE='new_file' XMLDESTINATION='o.xml' />
<AMXMLOUTPUT SESSION='s' OUTPUTTYPE='variable' RESULTVARIABLE='x' />
<AMXMLTRANSFORM PROVIDER='session_based' SESSION='s' XSLTFILE='t.xsl' HTMLFILE='o.html' />
<amxmlvalidation FILE='a.xml' VALIDATIONTYPE='dtd' />
<AMXMLSIGN PROVIDER='session_based' SESSION='s' SIGNUSING='keyfile' KEYPAIRFILE='k.pri' />
<AMXMLSIGN FILE='a.xml' KEYCONTAINERNAME='c' KEYCONTAINERLEVEL='machine' />
<AMXMLVERIFY PROVIDER='session_based' SESSION='s' KEYCONTAINERNAME='c' />
<AMXMLVERIFY FILE='a.xml' VERIFYUSING='keyfile' PUBKEYFILE='k.pub' />
<AMXMLMERGEFILES SESSION='s' FILE='b.xml' />
<AMXMLEXTRACTFRAGMENT PROVIDER='session_based' SESSION='s' XPATH='/r/b' XMLDESTINATION='e.xml' />
<AMXMLEVALUATEXPATHEXPR PROVIDER='session_based' SESSION='s' XPATH='count(/r)' RESULTVARIABLE='c' />
<AMXMLEVALUATEXPATHEXPR XMLDOCUMENTFROM='text' XMLTEXT='&lt;r/&gt;' XPATH='count(/r)' RESULTVARIABLE='c' />
<AMDATASETTOXML RESULTDATASET='d' RESULTVARIABLE='x' />"));
                Assert.Equal(new[] {
                    "1. Create a session from the existing file 'a.xml' as 's'.",
                    "2. Create a session from the new file 'n.xml' as 's'.",
                    "3. Create a session from XML text as 't'.",
                    "4. End the session 's'.",
                    "5. Create the node 'b' under '/r' in the session 's'.",
                    "6. Create the node 'b' with the value 'v' under '/r' in the session 's'.",
                    "7. Read the node '/r/b' into the variable 'v' in the session 's'.",
                    "8. Read the node '/r/b' into the variable 'v' in the existing file 'a.xml'.",
                    "9. Extract into the dataset 'd' the nodes '/r/b' in the session 's'.",
                    "10. Extract into the dataset 'd' the nodes '/r' in XML text.",
                    "11. Edit the node '/r/b' to 'w' in the session 's'.",
                    "12. Delete the node '/r/b' in the session 's'.",
                    "13. Populate the dataset 'd' with the Attribute of the nodes '/r/b' in the session 's'.",
                    "14. Populate the dataset 'd' with the Text of the nodes '/r' in the new file 'n.xml'.",
                    "15. Save the session 's' to the new file 'o.xml'.",
                    "16. Save the session 's' into the variable 'x'.",
                    "17. Transform to 'o.html' with the stylesheet 't.xsl' in the session 's'.",
                    "18. Validate (DTD) in the existing file 'a.xml'.",
                    "19. Sign with the key file 'k.pri' in the session 's'.",
                    "20. Sign with the key container 'c' (Machine level) in the existing file 'a.xml'.",
                    "21. Verify with the key container 'c' (User level) in the session 's'.",
                    "22. Verify with the key file 'k.pub' in the existing file 'a.xml'.",
                    "23. Import the file 'b.xml' in the session 's'.",
                    "24. Export the nodes '/r/b' to 'e.xml' in the session 's'.",
                    "25. Evaluate 'count(/r)' into the variable 'c' in the session 's'.",
                    "26. Evaluate 'count(/r)' into the variable 'c' in XML text.",
                    "27. Convert the dataset 'd' to XML in the variable 'x'.",
                }, task.Output.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0));
            }
        }

        [Fact]
        public void UnknownStepTagStopsTheTask()
        {
            using (TaskFolder task = new TaskFolder())
            {
                Assert.Equal(1, task.Run("<AMXMLNOSUCHSTEP /><AMXML ACTIVITY='no_such' />"));
                Assert.Equal("Step 1 failed: 1000 The step is not supported.", task.Output.Trim());
            }
        }
    }
}
