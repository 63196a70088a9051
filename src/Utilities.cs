/*
 * Builds a one-line description of an XML session, either from raw parameters or from a session
 * control binder. Both overloads follow the same branches. A custom provider yields a file text
 * tagged as existing or new, or a fixed custom-text string for any other source. Any other
 * provider yields a text naming the session. The overloads differ only in how the provider, file
 * and source are read.
 */
namespace BelveNex.Plugins.Xml
{
    using BelveNex.Plugins.Xml.Actions;
    using BelveNex.Plugins.Xml.Binders.Xml;
    using BelveNex.Resources.Plugins.Xml;
    using System;
    using System.Text;

    public class Utilities
    {
        /// <summary>
        /// Generates the custom description.
        /// </summary>
        /// <param name="p">The AmlParam that's passed into the Execute method.</param>
        /// <param name="sessionName">Name of the session.</param>
        public static string GetCustomDescription(AmlParam p, string sessionName)
        {
            StringBuilder sb = new StringBuilder();

            // A missing PROVIDER falls back to Custom, so an absent setting takes the file branch
            // rather than the named-session one.
            Provider provider = p.GetEnum<Provider>("PROVIDER", Provider.Custom, false);

            if (provider == Provider.Custom)
            {
                string file = p.GetString("FILE");

                // A missing XMLDOCUMENTFROM defaults to ExistingFile, giving the existing-file
                // text with FILE filled in.
                XmlSource source = p.GetEnum<XmlSource>("XMLDOCUMENTFROM", XmlSource.ExistingFile, false);

                if (source == XmlSource.ExistingFile)
                {
                    sb.Append(String.Format(R.ActivitySDXmlSessionCustomFile, R.Existing, file));
                }
                else if (source == XmlSource.NewFile)
                {
                    sb.Append(String.Format(R.ActivitySDXmlSessionCustomFile, R.New, file));
                }
                else
                {
                    // Any source other than the two file kinds uses fixed text, and FILE is not
                    // shown.
                    sb.Append(R.ActivitySDXmlSessionCustomText);
                }
            }
            else
            {
                // sessionName is used only here, when the provider is not Custom.
                sb.Append(String.Format(R.ActivitySDXmlSession, sessionName));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Gets the custom description.
        /// </summary>
        /// <param name="baseBinder">The base binder.</param>
        public static string GetCustomDescription(SessionControlBinder baseBinder)
        {
            // Reads the same choices from the binder's properties, and this method supplies no
            // fallback values of its own.
            StringBuilder sb = new StringBuilder();

            if (baseBinder.Provider == Provider.Custom)
            {
                string file = baseBinder.File;

                XmlSource source = baseBinder.CreateSessionFrom;
                if (source == XmlSource.ExistingFile)
                {
                    sb.Append(String.Format(R.ActivitySDXmlSessionCustomFile, R.Existing, file));
                }
                else if (source == XmlSource.NewFile)
                {
                    sb.Append(String.Format(R.ActivitySDXmlSessionCustomFile, R.New, file));
                }
                else
                {
                    sb.Append(R.ActivitySDXmlSessionCustomText);
                }
            }
            else
            {
                sb.Append(String.Format(R.ActivitySDXmlSession, baseBinder.SessionName));
            }

            return sb.ToString();
        }
    }
}
