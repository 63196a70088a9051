/*
 * Closes a named XML session. The session's client is told to end, and the session is then dropped
 * from the execution context. DescribeStep reports just the session name.
 */
using BelveNex.Plugins.Xml.Actions;
using BelveNex.Plugins.Xml.Binders.Xml;
using System.Text;
using BelveNex.Resources.Plugins.Xml;

namespace BelveNex.Plugins.Xml.Activities.Xml
{
    [ActivityMetadata(
           ResourceClass = typeof(BelveNex.Resources.Plugins.Xml.R),
           LabelResource = "ActivityLabelXmlEndSession",
           TitleResource = "ActivityTitleXmlEndSession",
           CategoryResource = "CategorySession",
           KeywordsResource = "KeywordsXmlEndSession",
           HelpId = 1006806)]
    [LegacyActivity(ActionTag = "AMXMLENDSESSION")]
    [Activity(Id = "end_session", BelongsTo = typeof(XmlAction), BinderType = typeof(EndSessionBinder))]
    public class EndSessionActivity : ActivityInfo
    {
        public override void DescribeStep(DescribeStepArgs args)
        {
            EndSessionBinder binder = args.Binder as EndSessionBinder;
            StringBuilder builder = args.Builder;
            builder.Append(string.Format(R.ActivitySDXmlEndSession, binder.SessionName));
        }

        public override void Execute(ExecuteArgs args)
        {
            EndSessionBinder binder = (EndSessionBinder)args.Binder;
            StepHelper.WithSession(args.Context, binder.SessionName, client => client.EndSession());
            // Removal follows EndSession, so the client is still reachable by name while it ends.
            // If EndSession throws, RemoveSession is not reached and the session stays registered.
            args.Context.RemoveSession(binder.SessionName);
        }
    }
}
