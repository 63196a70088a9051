/*
 * Signs an XML document with either a key pair file and password or a named key container at a
 * given level. GetStepDescription summarises from raw parameters, defaulting the mode to
 * KeyContainer and the level to User. Execute reaches the document through WithDocument and signs
 * it with the Sign overload that matches the binder's SignUsing.
 */
using BelveNex.Plugins.Xml.Binders.Xml;
using BelveNex.Plugins.Xml.Actions;
using System.Text;
using BelveNex.Resources.Plugins.Xml;

namespace BelveNex.Plugins.Xml.Activities.Xml
{
    [ActivityMetadata(
            ResourceClass = typeof(BelveNex.Resources.Plugins.Xml.R),
            LabelResource = "ActivityLabelXmlSign",
            TitleResource = "ActivityTitleXmlSign",
            CategoryResource = "CategoryGeneral",
            KeywordsResource = "KeywordsXmlSign",
            HelpId = 1006813)]
    [LegacyActivity(ActionTag = "AMXMLSIGN")]
    [Activity(Id = "sign", BelongsTo = typeof(XmlAction), BinderType = typeof(Binders.Xml.SignBinder))]
    public class SignActivity : ActivityInfo
    {
        public override string GetStepDescription(AmlParam p)
        {
            StringBuilder builder = new StringBuilder();

            SignVerifyMode signMethod = p.GetEnum("SIGNUSING", SignVerifyMode.KeyContainer, false);
            string keyStoreContainerName = p.GetString("KEYCONTAINERNAME");
            KeyContainerLevel keyStoreContainerLevel = p.GetEnum("KEYCONTAINERLEVEL", KeyContainerLevel.User, false);
            string keyPairFile = p.GetString("KEYPAIRFILE");

            // KeyFile gets the file format. Every other mode, including the KeyContainer default,
            // gets the container format with name and level.
            if (signMethod == SignVerifyMode.KeyFile)
                builder.Append(string.Format(R.ActivitySDXmlSign, keyPairFile));
            else
                builder.Append(string.Format(R.ActivitySDXmlSignKeyContainer, keyStoreContainerName, keyStoreContainerLevel));
            // The custom clause is appended after the signing clause, given the raw parameters and
            // the session name.
            builder.Append(Utilities.GetCustomDescription(p, GetSessionName(p)));
            return builder.ToString();
        }

        /// <summary>
        /// A custom document from a file is written back to that file once signed.
        /// </summary>
        public override void Execute(ExecuteArgs args)
        {
            SignBinder binder = (SignBinder)args.Binder;
            StepHelper.WithDocument(binder, args.Context, client =>
            {
                // Two Sign overloads are used: file path with password, or container name with
                // container level.
                if (binder.SignUsing == SignVerifyMode.KeyFile)
                    client.Sign(binder.KeyPairFile, binder.Password);
                else
                    client.Sign(binder.KeyContainerName, binder.KeyContainerLevel);
                // Session documents and custom documents built from text are left unsaved by this
                // step. Only a custom, file-based document goes back to binder.File in Original
                // mode.
                if (binder.Provider == Provider.Custom && binder.CreateSessionFrom != XmlSource.Text)
                    client.Save(binder.File, SaveMode.Original);
            });
        }
    }
}
