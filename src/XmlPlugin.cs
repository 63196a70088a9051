/*
 * Plugin description whose group name is taken from the resource strings.
 */
namespace BelveNex.Plugins.Xml
{
	using BelveNex.Resources.Plugins.Xml;

	public class XmlPlugin : PluginInfo
	{
        public override string Group {
            get { return R.PluginGroup; }
        }
	}
}
