/*
 * Runs the transform, validate, sign and verify steps through task files in a TaskFolder. xUnit
 * builds a new instance for each test, so each test starts from the same two-book catalog in
 * books.xml. Most steps first open books.xml as session 's' with Open and then act on it with
 * PROVIDER='session_based', while steps without a provider name a FILE themselves. Each test
 * checks the written output or, with RunFails, the error code the run is expected to stop with,
 * and the folder is disposed after each test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using BelveNex.Host;
using BelveNex.Plugins.Xml.Actions;
using Xunit;

namespace BelveNex.Plugins.Xml.Tests
{
    /// <summary>
    /// The transform, validate, sign and verify steps, run from task files.
    /// </summary>
    public class DocumentStepTests : IDisposable
    {
        /// <summary>
        /// Rewritten for each test, because signing and node edits change this file.
        /// </summary>
        private const string Books = "<catalog><book id='b1'><title>One</title></book><book id='b2'><title>Two</title></book></catalog>";
        private const string Open = "<AMXML SESSION='s' FILE='books.xml' />";
        private readonly TaskFolder task = new TaskFolder();

        public DocumentStepTests()
        {
            task.Write("books.xml", Books);
        }

        public void Dispose()
        {
            task.Dispose();
        }

        [Fact]
        public void TransformWritesTheStylesheetsOutput()
        {
            task.Write("plain.xsl", "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'><xsl:param name='h' />" +
                "<xsl:template match='/'><list h='{$h}'><xsl:for-each select='//title'><i><xsl:value-of select='.' /></i></xsl:for-each></list></xsl:template></xsl:stylesheet>");
            // The stylesheet parameter h gets its value from the XSLTPARAMETER child, and it shows
            // up in the h attribute of the output.
            task.RunOk(Open + "<AMXMLTRANSFORM PROVIDER='session_based' SESSION='s' XSLTFILE='plain.xsl' HTMLFILE='plain.out'><XSLTPARAMETER NAME='h' VALUE='Books' /></AMXMLTRANSFORM>");
            Assert.EndsWith("<list h=\"Books\"><i>One</i><i>Two</i></list>", task.Read("plain.out"));

            task.Write("other.xml", "<other>Three</other>");
            task.Write("full.xsl", "<!DOCTYPE xsl:stylesheet [<!ENTITY sep '; '>]><xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform' " +
                "xmlns:msxsl='urn:schemas-microsoft-com:xslt' xmlns:u='urn:u' exclude-result-prefixes='msxsl u'>" +
                "<msxsl:script language='C#' implements-prefix='u'>public string Up(string s) { return s.ToUpper(); }</msxsl:script>" +
                "<xsl:template match='/'><r><xsl:value-of select='u:Up(//book[1]/title)' />&sep;<xsl:value-of select=\"document('other.xml')/other\" /></r></xsl:template></xsl:stylesheet>");
            // The {0} slot lets the same step run with and without OVERWRITEFILE. plain.out
            // already exists from the first transform.
            string full = "<AMXMLTRANSFORM FILE='books.xml' XSLTFILE='full.xsl' HTMLFILE='plain.out' ENABLESCRIPT='yes' ENABLEDOCUMENTFUNCTION='yes' PARSEDTD='yes' {0} />";
            // Without OVERWRITEFILE, the step is expected to stop with 28022, since plain.out is
            // already there.
            task.RunFails(string.Format(full, ""), 28022);
            task.RunOk(string.Format(full, "OVERWRITEFILE='yes'"));
            // ONE comes from the script function, '; ' from the DTD entity and Three from the
            // document() call, so the output shows that all three switches took effect.
            Assert.EndsWith("<r>ONE; Three</r>", task.Read("plain.out"));
        }

        [Fact]
        public void ValidateFailsOnADocumentThatBreaksItsSchemaOrDtd()
        {
            task.Write("books.xsd", "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema'><xs:element name='catalog'><xs:complexType><xs:sequence>" +
                "<xs:element name='book' maxOccurs='unbounded'><xs:complexType><xs:sequence><xs:element name='title' type='xs:string' /></xs:sequence>" +
                "<xs:attribute name='id' use='required' /></xs:complexType></xs:element></xs:sequence></xs:complexType></xs:element></xs:schema>");
            task.Write("dtd.xml", "<!DOCTYPE catalog [<!ELEMENT catalog (book+)><!ELEMENT book (#PCDATA)>]><catalog><book>One</book></catalog>");
            // The first validation has no VALIDATIONTYPE and passes on the plain catalog. The
            // second checks the catalog against books.xsd, and the third checks dtd.xml against
            // its inline DTD.
            task.RunOk(Open + "<amxmlvalidation PROVIDER='session_based' SESSION='s' />" +
                "<amxmlvalidation PROVIDER='session_based' SESSION='s' VALIDATIONTYPE='schema'><SCHEMA FILENAME='books.xsd' /></amxmlvalidation>" +
                "<amxmlvalidation FILE='dtd.xml' VALIDATIONTYPE='dtd' />");

            // Removing the required id attribute from the second book makes the schema check fail
            // with 28023, and the output names the attribute.
            task.RunFails(Open + "<AMXMLDELETENODE SESSION='s' XPATH='//book[2]' ATTRNAME='id' />" +
                "<amxmlvalidation PROVIDER='session_based' SESSION='s' VALIDATIONTYPE='schema'><SCHEMA FILENAME='books.xsd' /></amxmlvalidation>", 28023);
            Assert.Contains("id", task.Output);
            // A title element is not allowed by the inline DTD, so this version fails the DTD
            // check.
            task.Write("dtd.xml", "<!DOCTYPE catalog [<!ELEMENT catalog (book+)><!ELEMENT book (#PCDATA)>]><catalog><title /></catalog>");
            task.RunFails("<amxmlvalidation FILE='dtd.xml' VALIDATIONTYPE='dtd' />", 28023);
        }

        [Fact]
        public void SignAndVerifyWithKeyFiles()
        {
            // The key pair is written as a private key file and a public key file before the
            // provider is disposed, so signing and verifying depend only on those files.
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(2048))
            {
                task.Write("key.pri", rsa.ToXmlString(true));
                task.Write("key.pub", rsa.ToXmlString(false));
            }
            task.RunOk(Open + "<AMXMLSIGN PROVIDER='session_based' SESSION='s' SIGNUSING='keyfile' KEYPAIRFILE='key.pri' />" +
                "<AMXMLVERIFY PROVIDER='session_based' SESSION='s' VERIFYUSING='keyfile' PUBKEYFILE='key.pub' />");

            // Makes a self-signed certificate and a password-protected PKCS#12 file with openssl
            // through sh in the task folder. The test therefore needs both on the machine, and it
            // checks the exit code before going on.
            Process openssl = Process.Start(new ProcessStartInfo("sh", "-c \"openssl req -x509 -newkey rsa:2048 -nodes -days 2 -subj /CN=test -keyout k.pem -out c.pem " +
                "&& openssl pkcs12 -export -in c.pem -inkey k.pem -out cert.pfx -passout pass:secret -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1\"")
                { WorkingDirectory = task.Folder, UseShellExecute = false, RedirectStandardError = true });
            openssl.WaitForExit();
            Assert.Equal(0, openssl.ExitCode);
            // A separate context is built only to encrypt the passwords the steps carry.
            TaskContext context = new TaskContext();
            context.Info.Action = new XmlAction();
            string certificate = "SIGNUSING='keyfile' KEYPAIRFILE='cert.pfx' VERIFYUSING='keyfile' PUBKEYFILE='cert.pfx' PASSWORD='{0}'";
            string sign = "<AMXMLSIGN FILE='books.xml' " + certificate + " />";
            string verify = "<AMXMLVERIFY FILE='books.xml' " + certificate + " />";
            // Both steps run in one task: sign writes a Signature element into books.xml, and
            // verify then checks it with the same certificate file.
            task.RunOk(string.Format(sign + verify, context.Encrypt("secret")));
            Assert.Contains("<Signature", task.Read("books.xml"));

            // books.xml is already signed by the run above. Verifying it with a wrong password is
            // expected to stop with 28026.
            task.RunFails(string.Format(verify, context.Encrypt("wrong")), 28026);
        }

        [Fact]
        public void SignAndVerifyWithKeyContainers()
        {
            // Each pass signs and verifies with the same named container at one level, then checks
            // that an edited copy fails, and rewrites books.xml so the next pass starts unsigned.
            foreach (string level in new[] { "user", "machine" })
            {
                string container = "KEYCONTAINERNAME='belvenex-test' KEYCONTAINERLEVEL='" + level + "'";
                task.RunOk("<AMXMLSIGN FILE='books.xml' " + container + " /><AMXMLVERIFY FILE='books.xml' " + container + " />");
                // The title is changed in the session after the file was signed, so verifying that
                // session is expected to fail with 28029.
                task.RunFails(Open + "<AMXMLEDITNODE SESSION='s' XPATH='//book[1]/title' NEWVALUE='Changed' />" +
                    "<AMXMLVERIFY PROVIDER='session_based' SESSION='s' " + container + " />", 28029);
                task.Write("books.xml", Books);
            }
            // Verifying with a random container name that the sign step did not use is expected to
            // fail with 28028.
            task.RunFails("<AMXMLSIGN FILE='books.xml' KEYCONTAINERNAME='belvenex-test' />" +
                "<AMXMLVERIFY FILE='books.xml' KEYCONTAINERNAME='" + Guid.NewGuid() + "' />", 28028);
        }
    }
}
