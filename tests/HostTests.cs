/*
 * Checks what the host reads off the plug-in: the listing printed by TaskRunner.List, the
 * description printed for each step, and how a task stops on a step it does not know. The listing
 * test reads fixed line positions, so the group line, the action line and the seventeen activity
 * lines must keep their order. The description test runs every step on its own in one TaskFolder
 * and compares only the first output line, which holds the numbered description.
 */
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
            // List writes to this writer, so the listing can be split into lines afterwards.
            StringWriter output = new StringWriter();
            new TaskRunner(new[] { typeof(XmlPlugin).Assembly }, output).List();
            // Split on '\n' and trimmed of '\r', so the asserts hold with either line ending.
            string[] lines = output.ToString().Split('\n').Select(l => l.TrimEnd('\r')).ToArray();

            Assert.Equal("Group: XML", lines[0]);
            Assert.Equal("Action: XML (amxml)", lines[1]);
            Assert.Equal(new[] { "create_session", "end_session", "create_node", "read_node", "extract_node", "edit_node",
                "delete_node", "node_to_dataset", "save", "transform", "validate", "sign", "verify", "import", "export",
                "evaluate_xpath", "dataset_to_xml" }, lines.Skip(2).Take(17).Select(l => l.Split('(', ')')[1]));
            Assert.Equal("  Create session (create_session)", lines[2]);
            // Error lines are indented by two spaces and start with the code, and codes from both
            // the plug-in and the host are listed.
            Assert.Contains("  28024 The XPath expression is not valid.", lines);
            Assert.Contains("  1001 A required parameter is missing.", lines);
            // Every XmlErrors value must appear on exactly one listed line, so a code that is
            // printed twice or left out fails the test.
            foreach (int code in System.Enum.GetValues(typeof(XmlErrors)))
                Assert.Single(lines, l => l.StartsWith("  " + code + " "));
        }

        [Fact]
        public void EachActivityDescribesTheStepAsWritten()
        {
            using (TaskFolder task = new TaskFolder())
            {
                // Each step runs alone: its description is printed before it runs.
                string[,] steps = {
                    { "<AMXML SESSION='s' FILE='a.xml' />", "Create a session from the existing file 'a.xml' as 's'." },
                    { "<AMXML ACTIVITY='create_session' SESSION='s' XMLDOCUMENTFROM='newfile' FILE='n.xml' ROOTNODENAME='r' />", "Create a session from the new file 'n.xml' as 's'." },
                    { "<AMXMLSTARTSESSION SESSIONNAME='t' XMLDOCUMENTFROM='text' XMLTEXT='&lt;r/&gt;' />", "Create a session from XML text as 't'." },
                    { "<AMXMLENDSESSION SESSIONNAME='s' />", "End the session 's'." },
                    { "<AMXMLCREATENODE SESSION='s' XPATH='/r' NEWNODE='b' />", "Create the node 'b' under '/r' in the session 's'." },
                    { "<AMXML ACTIVITY='create_node' SESSION='s' XPATH='/r' NEWNODE='b' NEWVALUE='v' />", "Create the node 'b' with the value 'v' under '/r' in the session 's'." },
                    { "<AMXMLREADNODE SESSIONNAME='s' XPATH='/r/b' RESULTVARIABLE='v' />", "Read the node '/r/b' into the variable 'v' in the session 's'." },
                    { "<AMXMLREADNODE FILE='a.xml' XPATH='/r/b' RESULTVARIABLE='v' />", "Read the node '/r/b' into the variable 'v' in the existing file 'a.xml'." },
                    { "<AMXML ACTIVITY='extract_node' SESSION='s' XPATH='/r/b' RESULTDATSET='d' />", "Extract into the dataset 'd' the nodes '/r/b' in the session 's'." },
                    { "<AMXML ACTIVITY='extract_node' XMLDOCUMENTFROM='text' XMLTEXT='&lt;r/&gt;' XPATH='/r' RESULTDATSET='d' />", "Extract into the dataset 'd' the nodes '/r' in XML text." },
                    { "<AMXMLEDITNODE SESSION='s' XPATH='/r/b' NEWVALUE='w' />", "Edit the node '/r/b' to 'w' in the session 's'." },
                    { "<AMXMLDELETENODE SESSION='s' XPATH='/r/b' />", "Delete the node '/r/b' in the session 's'." },
                    { "<AMXMLNODEITERATOR PROVIDER='session_based' SESSION='s' XPATH='/r/b' RESULTDATASET='d' DATASETTYPE='attribute' />", "Populate the dataset 'd' with the Attribute of the nodes '/r/b' in the session 's'." },
                    { "<AMXMLNODEITERATOR XMLDOCUMENTFROM='newfile' FILE='n.xml' XPATH='/r' RESULTDATASET='d' />", "Populate the dataset 'd' with the Text of the nodes '/r' in the new file 'n.xml'." },
                    { "<AMXMLOUTPUT SESSION='s' SAVEMODE='new_file' XMLDESTINATION='o.xml' />", "Save the session 's' to the new file 'o.xml'." },
                    { "<AMXMLOUTPUT SESSION='s' OUTPUTTYPE='variable' RESULTVARIABLE='x' />", "Save the session 's' into the variable 'x'." },
                    { "<AMXMLTRANSFORM PROVIDER='session_based' SESSION='s' XSLTFILE='t.xsl' HTMLFILE='o.html' />", "Transform to 'o.html' with the stylesheet 't.xsl' in the session 's'." },
                    { "<amxmlvalidation FILE='a.xml' VALIDATIONTYPE='dtd' />", "Validate (DTD) in the existing file 'a.xml'." },
                    { "<AMXMLSIGN PROVIDER='session_based' SESSION='s' SIGNUSING='keyfile' KEYPAIRFILE='k.pri' />", "Sign with the key file 'k.pri' in the session 's'." },
                    { "<AMXMLSIGN FILE='a.xml' KEYCONTAINERNAME='c' KEYCONTAINERLEVEL='machine' />", "Sign with the key container 'c' (Machine level) in the existing file 'a.xml'." },
                    { "<AMXMLVERIFY PROVIDER='session_based' SESSION='s' KEYCONTAINERNAME='c' />", "Verify with the key container 'c' (User level) in the session 's'." },
                    { "<AMXMLVERIFY FILE='a.xml' VERIFYUSING='keyfile' PUBKEYFILE='k.pub' />", "Verify with the key file 'k.pub' in the existing file 'a.xml'." },
                    { "<AMXMLMERGEFILES SESSION='s' FILE='b.xml' />", "Import the file 'b.xml' in the session 's'." },
                    { "<AMXMLEXTRACTFRAGMENT PROVIDER='session_based' SESSION='s' XPATH='/r/b' XMLDESTINATION='e.xml' />", "Export the nodes '/r/b' to 'e.xml' in the session 's'." },
                    { "<AMXMLEVALUATEXPATHEXPR PROVIDER='session_based' SESSION='s' XPATH='count(/r)' RESULTVARIABLE='c' />", "Evaluate 'count(/r)' into the variable 'c' in the session 's'." },
                    { "<AMXMLEVALUATEXPATHEXPR XMLDOCUMENTFROM='text' XMLTEXT='&lt;r/&gt;' XPATH='count(/r)' RESULTVARIABLE='c' />", "Evaluate 'count(/r)' into the variable 'c' in XML text." },
                    { "<AMDATASETTOXML RESULTDATASET='d' RESULTVARIABLE='x' />", "Convert the dataset 'd' to XML in the variable 'x'." },
                };
                // The result of Run is not checked, since a step run alone, such as one that names
                // session 's', may fail. Only the description on the first output line is
                // compared.
                for (int i = 0; i < steps.GetLength(0); i++)
                {
                    task.Run(steps[i, 0]);
                    // The number is the step's position in the task, which is 1 here because each
                    // task holds one step.
                    Assert.Equal("1. " + steps[i, 1], task.Output.Split('\n')[0].TrimEnd('\r'));
                }
            }
        }

        [Fact]
        public void UnknownStepTagStopsTheTask()
        {
            using (TaskFolder task = new TaskFolder())
            {
                // Run returns 1, and the output holds only step 1's failure, so the second unknown
                // activity adds no line.
                Assert.Equal(1, task.Run("<AMXMLNOSUCHSTEP /><AMXML ACTIVITY='no_such' />"));
                Assert.Equal("Step 1 failed: 1000 The step is not supported.", task.Output.Trim());
            }
        }
    }
}
