/*
 * Checks a document's signature with either a key container or a public key file.
 * GetStepDescription defaults the mode to KeyContainer and the level to User from raw parameters.
 * Execute picks the key once, a container name or a file path, then calls the matching Verify
 * overload through WithDocument. It fails the step when that call returns false.
 */
using BelveNex.Plugins.Xml.Binders.Xml;
using BelveNex.Plugins.Xml.Actions;
using System.Text;
using BelveNex.Resources.Plugins.Xml;

namespace BelveNex.Plugins.Xml.Activities.Xml
{
    [ActivityMetadata(
            ResourceClass = typeof(BelveNex.Resources.Plugins.Xml.R),
            LabelResource = "ActivityLabelXmlVerify",
            TitleResource = "ActivityTitleXmlVerify",
            CategoryResource = "CategoryGeneral",
            KeywordsResource = "KeywordsXmlVerify",
            HelpId = 1006816)]
    [LegacyActivity(ActionTag = "AMXMLVERIFY")]
    [Activity(Id = "verify", BelongsTo = typeof(XmlAction), BinderType = typeof(Binders.Xml.VerifyBinder))]
    public class VerifyActivity : ActivityInfo
    {
        public override string GetStepDescription(AmlParam p)
        {
            StringBuilder builder = new StringBuilder();

            SignVerifyMode verifyMethod = p.GetEnum("VERIFYUSING", SignVerifyMode.KeyContainer, false);
            string keyStoreContainerName = p.GetString("KEYCONTAINERNAME");
            KeyContainerLevel keyStoreContainerLevel = p.GetEnum("KEYCONTAINERLEVEL", KeyContainerLevel.User, false);
            string pubKeyFile = p.GetString("PUBKEYFILE");

            // The test here is the reverse of SignActivity's: KeyContainer picks the container
            // format, and every other mode picks the file format.
            if (verifyMethod == SignVerifyMode.KeyContainer)
                builder.Append(string.Format(R.ActivitySDXmlVerifyKeyContainer, keyStoreContainerName, keyStoreContainerLevel));
            else
                builder.Append(string.Format(R.ActivitySDXmlVerify, pubKeyFile));
            builder.Append(Utilities.GetCustomDescription(p, GetSessionName(p)));
            return builder.ToString();
        }

        /// <summary>
        /// A signature that does not match fails the step.
        /// </summary>
        public override void Execute(ExecuteArgs args)
        {
            VerifyBinder binder = (VerifyBinder)args.Binder;
            // Only the accessor for the chosen mode is read, so the unused key setting is never
            // resolved. The same string serves both the Verify call and the error detail, so a
            // failed file check reports the file path and a failed container check reports the
            // container name.
            string key = binder.VerifyUsing == SignVerifyMode.KeyContainer ? binder.RKeyContainerName : binder.RPublicKeyFile;
            StepHelper.WithDocument(binder, args.Context, client =>
            {
                // The container overload takes the container level; the file overload takes the
                // password.
                bool verified = binder.VerifyUsing == SignVerifyMode.KeyContainer
                    ? client.Verify(key, binder.KeyContainerLevel)
                    : client.Verify(key, binder.Password);
                if (!verified)
                    throw StepHelper.Error(XmlErrors.VerificationFailed, R.ErrorXmlVerificationFailed, key);
            });
        }
    }
}
