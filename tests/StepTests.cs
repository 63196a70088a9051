/*
 * Runs the session, node, import, save, read and dataset steps through task files in a TaskFolder.
 * Each test starts from a fresh books.xml holding two books with titles and prices. Most tests
 * open the file as session 's', change it, and then save the session into the variable doc with
 * SaveToDoc, so the whole document can be compared as a string. Results are read back from the
 * runner's context as variables, datasets and sessions. Failing runs are checked by the error code
 * that RunFails is given.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace BelveNex.Plugins.Xml.Tests
{
    /// <summary>
    /// The session, node, save, read and dataset steps, run from task files.
    /// </summary>
    public class StepTests : System.IDisposable
    {
        /// <summary>
        /// The prices 2 and 3 make sum(//price) equal 5 in the read test.
        /// </summary>
        private const string Books = "<catalog><book id='b1'><title>One</title><price>2</price></book><book id='b2'><title>Two</title><price>3</price></book></catalog>";
        private const string Open = "<AMXML SESSION='s' FILE='books.xml' />";
        private readonly TaskFolder task = new TaskFolder();

        public StepTests()
        {
            task.Write("books.xml", Books);
        }

        public void Dispose()
        {
            task.Dispose();
        }

        /// <summary>
        /// Reads from the context of the runner's last run, so it is meaningful only after RunOk.
        /// </summary>
        private string Variable(string name)
        {
            return task.Runner.Context.Variables[name];
        }

        private string Document()
        {
            return Variable("doc");
        }

        /// <summary>
        /// Saves session 's' as text into doc. It is appended at the end of a task so that Document
        /// sees every change made before it.
        /// </summary>
        private const string SaveToDoc = "<AMXMLOUTPUT SESSION='s' SAVEMODE='variable' RESULTVARIABLE='doc' />";

        [Fact]
        public void CreateSessionOpensAFileANewFileOrText()
        {
            // Opens three sessions from three sources. Session 's' comes from books.xml, 'n' from
            // a new file whose root gets the attribute p:id and the NEWVALUE added as markup, and
            // 't' from text. The default namespace is bound to the prefix d, so the XPath has to
            // use /d:root.
            task.RunOk(Open + "<AMXMLREADNODE SESSION='s' XPATH='/catalog/book[2]/title' RESULTVARIABLE='file' />" +
                "<AMXML SESSION='n' XMLDOCUMENTFROM='newfile' FILE='new.xml' ROOTNODENAME='root' NEWVALUE='&lt;a&gt;x&lt;/a&gt;' DEFAULTNAMESPACE='urn:d' DEFAULTNSPREFIX='d'>" +
                "<ATTRIBUTE NAME='p:id' VALUE='7' /><NAMESPACE PREFIX='p' URI='urn:p' /></AMXML>" +
                "<AMXMLREADNODE SESSION='n' XPATH='/d:root/@p:id' RESULTVARIABLE='new' />" +
                "<AMXML SESSION='t' XMLDOCUMENTFROM='text' XMLTEXT='&lt;r&gt;text&lt;/r&gt;' /><AMXMLREADNODE SESSION='t' XPATH='/r' RESULTVARIABLE='text' />");
            Assert.Equal(new[] { "Two", "7", "text" }, new[] { Variable("file"), Variable("new"), Variable("text") });
            Assert.Contains("<a>x</a>", task.Read("new.xml"));

            // new.xml exists after the first run, so creating it again without OVERWRITEFILE fails
            // with 28022. With OVERWRITEFILE the file is rewritten with the new root.
            task.RunFails("<AMXML SESSION='n' XMLDOCUMENTFROM='newfile' FILE='new.xml' ROOTNODENAME='root' />", 28022);
            task.RunOk("<AMXML SESSION='n' XMLDOCUMENTFROM='newfile' FILE='new.xml' ROOTNODENAME='other' OVERWRITEFILE='yes' />");
            Assert.Contains("<other", task.Read("new.xml"));
        }

        [Fact]
        public void EndSessionFreesItsName()
        {
            // Ending 's' lets a later Open reuse the name. Opening it twice fails with 1004, and
            // reading from an ended session fails with 1005.
            task.RunOk(Open + "<AMXMLENDSESSION SESSION='s' />" + Open);
            task.RunFails(Open + Open, 1004);
            task.RunFails(Open + "<AMXMLENDSESSION SESSION='s' /><AMXMLREADNODE SESSION='s' XPATH='/catalog' RESULTVARIABLE='v' />", 1005);
        }

        [Fact]
        public void CreateNodeInsertsWhereItsModesSay()
        {
            // Traced step by step: first goes to the start of catalog, and last with k='1' goes to
            // its end. In book 1, author goes before price and isbn after title. note goes to the
            // start of each book because no 'missing' sibling exists, and the second note is
            // skipped because one already exists. The second last replaces the first, dropping
            // both k and v.
            task.RunOk(Open +
                "<AMXMLCREATENODE SESSION='s' XPATH='/catalog' NEWNODE='first' INSERTAT='beginning' />" +
                "<AMXMLCREATENODE SESSION='s' XPATH='/catalog' NEWNODE='last' NEWVALUE='v'><ATTRIBUTE NAME='k' VALUE='1' /></AMXMLCREATENODE>" +
                "<AMXMLCREATENODE SESSION='s' XPATH='/catalog/book[1]' NEWNODE='author' INSERTAT='before' SPECIFIEDNODE='price' />" +
                "<AMXMLCREATENODE SESSION='s' XPATH='/catalog/book[1]' NEWNODE='isbn' INSERTAT='after' SPECIFIEDNODE='title' />" +
                "<AMXMLCREATENODE SESSION='s' XPATH='/catalog/book' NEWNODE='note' INSERTAT='after' SPECIFIEDNODE='missing' SPECIFIEDNODENOTEXIST='insert_beginning' />" +
                "<AMXMLCREATENODE SESSION='s' XPATH='/catalog/book' NEWNODE='note' NODEWITHSAMENAMEEXISTTHEN='skip' />" +
                "<AMXMLCREATENODE SESSION='s' XPATH='/catalog' NEWNODE='last' NEWVALUE='w' NODEWITHSAMENAMEEXISTTHEN='overwrite' />" + SaveToDoc);
            Assert.Equal("<catalog><first /><book id=\"b1\"><note /><title>One</title><isbn /><author /><price>2</price></book>" +
                "<book id=\"b2\"><note /><title>Two</title><price>3</price></book><last>w</last></catalog>", Document());

            // Each mistake has its own code: an existing name with 'fail' gives 28021, a missing
            // SPECIFIEDNODE with 'fail' gives 28031, and an XPath that matches nothing gives
            // 28020.
            task.RunFails(Open + "<AMXMLCREATENODE SESSION='s' XPATH='/catalog/book' NEWNODE='title' NODEWITHSAMENAMEEXISTTHEN='fail' />", 28021);
            task.RunFails(Open + "<AMXMLCREATENODE SESSION='s' XPATH='/catalog/book' NEWNODE='x' INSERTAT='before' SPECIFIEDNODE='y' SPECIFIEDNODENOTEXIST='fail' />", 28031);
            task.RunFails(Open + "<AMXMLCREATENODE SESSION='s' XPATH='/none' NEWNODE='x' />", 28020);
        }

        [Fact]
        public void EditNodeChangesTextMarkupOrAttributes()
        {
            // EDITNODE='all' sets both prices to 0, and ATTRNAME edits the id of book 2 instead of
            // its text. APPLYTOTEXTNODE='no' makes the value go in as markup, which gives
            // <b>Bold</b> in the second title.
            task.RunOk(Open + "<AMXMLEDITNODE SESSION='s' XPATH='//title' NEWVALUE='First' />" +
                "<AMXMLEDITNODE SESSION='s' XPATH='//price' NEWVALUE='0' EDITNODE='all' />" +
                "<AMXMLEDITNODE SESSION='s' XPATH='//book[2]' ATTRNAME='id' NEWVALUE='x' />" +
                "<AMXMLEDITNODE SESSION='s' XPATH='//book[2]/title' NEWVALUE='&lt;b&gt;Bold&lt;/b&gt;' APPLYTOTEXTNODE='no' />" + SaveToDoc);
            Assert.Equal("<catalog><book id=\"b1\"><title>First</title><price>0</price></book><book id=\"x\"><title><b>Bold</b></title><price>0</price></book></catalog>", Document());
        }

        [Fact]
        public void DeleteNodeRemovesNodesOrAnAttribute()
        {
            // With ATTRNAME only that attribute is removed from each book; without it, the matched
            // price nodes are removed themselves.
            task.RunOk(Open + "<AMXMLDELETENODE SESSION='s' XPATH='//price' /><AMXMLDELETENODE SESSION='s' XPATH='//book' ATTRNAME='id' />" + SaveToDoc);
            Assert.Equal("<catalog><book><title>One</title></book><book><title>Two</title></book></catalog>", Document());
        }

        [Fact]
        public void ImportAppendsAFileOrItsSelectedNodes()
        {
            task.Write("more.xml", "<more><book id='b3' /><book id='b4' /></more>");
            // The first import appends the whole more root under catalog. The second copies only
            // /more/book[2] of FILEB into /catalog/book[1].
            task.RunOk(Open + "<AMXMLMERGEFILES SESSION='s' FILE='more.xml' />" +
                "<AMXMLMERGEFILES SESSION='s' XPATH1='/catalog/book[1]' FILEB='more.xml' XPATH2='/more/book[2]' />" + SaveToDoc);
            Assert.StartsWith("<catalog><book id=\"b1\"><title>One</title><price>2</price><book id=\"b4\" /></book>", Document());
            Assert.EndsWith("</book><more><book id=\"b3\" /><book id=\"b4\" /></more></catalog>", Document());

            // Importing a file that does not exist fails with 28010.
            task.RunFails(Open + "<AMXMLMERGEFILES SESSION='s' FILE='missing.xml' />", 28010);
        }

        [Fact]
        public void SaveWritesANewFileTheOriginalOrAVariable()
        {
            // The attribute escaping makes the new title the text 'A & B', which the saved XML
            // escapes again as &amp;.
            task.RunOk(Open + "<AMXMLEDITNODE SESSION='s' XPATH='//book[1]/title' NEWVALUE='A &amp; B' />" +
                "<AMXMLOUTPUT SESSION='s' XMLDESTINATION='copy.xml' />" +
                "<AMXMLOUTPUT SESSION='s' SAVEMODE='variable' RESULTVARIABLE='raw' />" +
                "<AMXMLOUTPUT SESSION='s' SAVEMODE='variable' RESULTVARIABLE='decoded' DECODEXML='yes' />" +
                "<AMXMLOUTPUT SESSION='s' SAVEMODE='original_file' />");
            Assert.Contains("<title>A &amp; B</title>", task.Read("copy.xml"));
            Assert.Contains("<title>A &amp; B</title>", task.Read("books.xml"));
            Assert.Contains("<title>A &amp; B</title>", Variable("raw"));
            // With DECODEXML='yes', the variable holds the text with the entity decoded.
            Assert.Contains("<title>A & B</title>", Variable("decoded"));

            // copy.xml was written by the run above, so saving to it again fails with 28022.
            task.RunFails(Open + "<AMXMLOUTPUT SESSION='s' XMLDESTINATION='copy.xml' />", 28022);
        }

        [Fact]
        public void ReadNodeAndEvaluateXPathSetVariables()
        {
            // This step names its session with SESSIONNAME rather than SESSION.
            task.RunOk(Open + "<AMXMLREADNODE SESSIONNAME='s' XPATH='//book[2]' ATTRNAME='id' RESULTVARIABLE='id' />" +
                "<AMXMLEVALUATEXPATHEXPR PROVIDER='session_based' SESSION='s' XPATH='sum(//price)' RESULTVARIABLE='sum' />");
            Assert.Equal("b2", Variable("id"));
            Assert.Equal("5", Variable("sum"));
        }

        [Fact]
        public void DatasetStepsFillAndConvertDatasets()
        {
            // extract_node is given RESULTDATSET, spelled as it stands, while the node iterator
            // steps take RESULTDATASET.
            task.RunOk(Open + "<AMXML ACTIVITY='extract_node' SESSION='s' XPATH='//book' RESULTDATSET='books' />" +
                "<AMXMLNODEITERATOR PROVIDER='session_based' SESSION='s' XPATH='//title' RESULTDATASET='text' />" +
                "<AMXMLNODEITERATOR PROVIDER='session_based' SESSION='s' XPATH='//book' DATASETTYPE='attribute' ATTRNAME='id' RESULTDATASET='ids' />" +
                "<AMXMLNODEITERATOR PROVIDER='session_based' SESSION='s' XPATH='//price' VARVALUETYPE='xpathvalue' RESULTDATASET='paths' />" +
                "<AMDATASETTOXML RESULTDATASET='books' RESULTVARIABLE='xml' />");
            var datasets = task.Runner.Context.Datasets;
            // extract_node makes one column per child element of the matched books and one row per
            // book. The id attribute does not become a column.
            Assert.Equal(new[] { "title", "price" }, datasets["books"].Columns);
            Assert.Equal(new[] { "Two", "3" }, datasets["books"].Rows[1]);
            // Iterator rows keep the node's value in their second cell, which r[1] reads.
            Assert.Equal(new[] { "One", "Two" }, datasets["text"].Rows.Select(r => r[1]));
            Assert.Equal(new[] { "b1", "b2" }, datasets["ids"].Rows.Select(r => r[1]));
            // VARVALUETYPE='xpathvalue' stores each node's indexed path instead of its value.
            Assert.Equal(new[] { "/catalog[1]/book[1]/price[1]", "/catalog[1]/book[2]/price[1]" }, datasets["paths"].Rows.Select(r => r[1]));
            // The dataset name becomes the root element, and each row becomes a Row element with
            // one child per column.
            Assert.Equal("<books><Row><title>One</title><price>2</price></Row><Row><title>Two</title><price>3</price></Row></books>", Variable("xml"));

            // A prefixed child p:t under the matched node still gives a single column holding x.
            task.RunOk("<AMXML ACTIVITY='extract_node' XMLDOCUMENTFROM='text' XMLTEXT='&lt;r xmlns:p=&quot;urn:p&quot;&gt;&lt;i&gt;&lt;p:t&gt;x&lt;/p:t&gt;&lt;/i&gt;&lt;/r&gt;' XPATH='/r/i' RESULTDATSET='prefixed' />");
            Assert.Equal(new[] { "x" }, task.Runner.Context.Datasets["prefixed"].Rows[0]);

            // Converting a dataset that does not exist fails with 28030.
            task.RunFails("<AMDATASETTOXML RESULTDATASET='none' RESULTVARIABLE='xml' />", 28030);
        }

        [Fact]
        public void ExportWritesTheSelectedNodesUnderARoot()
        {
            task.RunOk(Open + "<AMXMLEXTRACTFRAGMENT PROVIDER='session_based' SESSION='s' XPATH='//title' XMLDESTINATION='titles.xml' EXPORTROOTNODENAME='titles' />");
            // Each matched title is copied under the new root named titles.
            Assert.Equal(new[] { "One", "Two" }, System.Xml.Linq.XDocument.Load(Path.Combine(task.Folder, "titles.xml")).Root.Elements("title").Select(e => e.Value));

            // titles.xml exists after the first export, so the same export fails with 28022.
            task.RunFails(Open + "<AMXMLEXTRACTFRAGMENT PROVIDER='session_based' SESSION='s' XPATH='//title' XMLDESTINATION='titles.xml' EXPORTROOTNODENAME='titles' />", 28022);
        }

        [Fact]
        public void CustomDocumentStepsOpenTheirOwnDocument()
        {
            // None of these steps names a session; each one opens its own document from a file,
            // from text or from a new file.
            task.RunOk("<AMXMLREADNODE FILE='books.xml' XPATH='//book[1]/title' RESULTVARIABLE='file' />" +
                "<AMXMLEVALUATEXPATHEXPR XMLDOCUMENTFROM='text' XMLTEXT='&lt;r&gt;&lt;i/&gt;&lt;/r&gt;' XPATH='count(//i)' RESULTVARIABLE='text' />" +
                "<AMXML ACTIVITY='extract_node' XMLDOCUMENTFROM='newfile' FILE='new.xml' ROOTNODENAME='r' NEWVALUE='&lt;i&gt;1&lt;/i&gt;' XPATH='/r' RESULTDATSET='new' />");
            Assert.Equal(new[] { "One", "1" }, new[] { Variable("file"), Variable("text") });
            Assert.Equal(new[] { "1" }, task.Runner.Context.Datasets["new"].Rows[0]);
            // These steps leave no session behind in the context.
            Assert.Empty(task.Runner.Context.Sessions);
            Assert.Contains("<i>1</i>", task.Read("new.xml"));

            // A FILE that does not exist fails with 28010, the same code the import step gives.
            task.RunFails("<AMXMLREADNODE FILE='missing.xml' XPATH='/r' RESULTVARIABLE='v' />", 28010);
        }

        [Fact]
        public void StepMistakesStopWithTheirCode()
        {
            // A blank XPath counts as a missing parameter (1001), a malformed one gives 28024, and
            // one that matches nothing gives 28020.
            task.RunFails(Open + "<AMXMLREADNODE SESSION='s' XPATH=' ' RESULTVARIABLE='v' />", 1001);
            task.RunFails(Open + "<AMXMLREADNODE SESSION='s' XPATH='//book[' RESULTVARIABLE='v' />", 28024);
            task.RunFails(Open + "<AMXMLREADNODE SESSION='s' XPATH='//none' RESULTVARIABLE='v' />", 28020);
            // Unclosed XML text fails with 28026, and the output gives the step's failure message
            // followed by further text.
            task.RunFails("<AMXML SESSION='t' XMLDOCUMENTFROM='text' XMLTEXT='&lt;r&gt;' />", 28026);
            Assert.Contains("Step 1 failed: 28026 The XML step failed. ", task.Output);
        }
    }
}
