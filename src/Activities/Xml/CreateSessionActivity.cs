/*
 * Opens an XML document, from an existing file, a new file or inline text, and registers the
 * resulting client under a session name so later steps can reach it through the context. Two
 * description paths build the same summary: GetStepDescription reads raw AmlParam keys, while
 * DescribeStep reads the loaded binder. Execute builds the source through StepHelper.Construct,
 * opens it with StepHelper.Open and stores the client in the context.
 */
using BelveNex.Plugins.Xml.Client;
using BelveNex.Plugins.Xml.Actions;
using BelveNex.Plugins.Xml.Binders.Xml;
using System.Text;
using BelveNex.Resources.Plugins.Xml;

namespace BelveNex.Plugins.Xml.Activities.Xml
{
    [ActivityMetadata(
            ResourceClass = typeof(BelveNex.Resources.Plugins.Xml.R),
            LabelResource = "ActivityLabelXmlCreateSession",
            TitleResource = "ActivityTitleXmlCreateSession",
            CategoryResource = "CategorySession",
            KeywordsResource = "KeywordsXmlCreateSession",
            CreatesSession=true,
            HelpId = 1006802)]
    [LegacyActivity(ActionTag = "AMXMLSTARTSESSION")]
    [Activity(Id = "create_session", BelongsTo = typeof(XmlAction), BinderType = typeof(CreateSessionBinder))]
    public class CreateSessionActivity : ActivityInfo
    {
        public override string GetStepDescription(AmlParam p)
        {
            StringBuilder builder = new StringBuilder();
            string sessionName = GetSessionName(p);
            string file = p.GetString("FILE");
            // XMLDOCUMENTFROM defaults to ExistingFile when absent, so a step with no source
            // setting is described as opening an existing file.
            XmlSource xmlSource = p.GetEnum("XMLDOCUMENTFROM", XmlSource.ExistingFile, false);

            if (xmlSource == XmlSource.ExistingFile)
            {
                builder.Append(string.Format(R.ActivitySDXmlCreateSession,
                    R.Existing, file, sessionName));
            }
            else if (xmlSource == XmlSource.NewFile)
            {
                builder.Append(string.Format(R.ActivitySDXmlCreateSession,
                    R.New, file, sessionName));
            }
            else
            {
                builder.Append(string.Format(R.ActivitySDXmlCreateSessionText, sessionName));
            }

            return builder.ToString();
        }

        /// <summary>
        /// Mirrors GetStepDescription branch for branch, reading the binder instead of raw keys. A
        /// change to one summary needs the same change in the other to keep them matching.
        /// </summary>
        public override void DescribeStep(DescribeStepArgs args)
        {
            CreateSessionBinder binder = args.Binder as CreateSessionBinder;
            StringBuilder builder = args.Builder;
            string sessionName = binder.SessionName;
            string file = binder.File;
            XmlSource xmlSource = binder.XmlDocFrom;

            if (xmlSource == XmlSource.ExistingFile)
            {
                builder.Append(string.Format(R.ActivitySDXmlCreateSession, R.Existing, file, sessionName));
            }
            else if (xmlSource == XmlSource.NewFile)
            {
                builder.Append(string.Format(R.ActivitySDXmlCreateSession, R.New, file, sessionName));
            }
            else
            {
                builder.Append(string.Format(R.ActivitySDXmlCreateSessionText, sessionName));
            }
        }

        /// <summary>
        /// Opens the document and keeps it as the step's session.
        /// </summary>
        public override void Execute(ExecuteArgs args)
        {
            CreateSessionBinder binder = (CreateSessionBinder)args.Binder;
            // File and text never both reach Construct. For Text, the file is null and the text is
            // read through RXmlText. For any other source, the text is null and the file is read
            // through RFile.
            string file = binder.XmlDocFrom == XmlSource.Text ? null : binder.RFile;
            string text = binder.XmlDocFrom == XmlSource.Text ? binder.RXmlText : null;
            XmlClient client = StepHelper.Open(StepHelper.Construct(binder.XmlDocFrom, file, text, binder.bOverwrite, binder.RootNodeName,
                binder.RootNodeValue, binder.DefaultNS, binder.DefaultNSPrefix, binder.AttributeCollection, binder.NamespaceCollection));
            // The session is added only after Open returns, so if Open throws, nothing is
            // registered under this name.
            args.Context.AddSession(binder.SessionName, client);
        }
    }
}
