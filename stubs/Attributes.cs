// Stands in for the BelveNex host: the attributes by which it finds and describes a plug-in's parts.
using System;

namespace BelveNex.Plugins
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityMetadata : Attribute
    {
        public Type ResourceClass { get; set; }
        public string LabelResource { get; set; }
        public string TitleResource { get; set; }
        public string CategoryResource { get; set; }
        public string KeywordsResource { get; set; }
        public bool CreatesSession { get; set; }
        public int HelpId { get; set; }
    }

    /// <summary>
    /// A task tag of an older host version that still runs this activity.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class LegacyActivity : Attribute
    {
        public string ActionTag { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Id { get; set; }
        public Type BelongsTo { get; set; }
        public Type BinderType { get; set; }
    }

    /// <summary>
    /// Marks a type whose objects a step stores as child elements.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SerializableClass : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class SerializableProperty : Attribute
    {
    }
}

namespace BelveNex.Plugins.Attributes
{
    public enum ActionCategory
    {
        General
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActionMetadata : Attribute
    {
        public Type ResourceClass { get; set; }
        public int HelpId { get; set; }
        public string TitleResource { get; set; }
        public string DescriptionResource { get; set; }
        public string KeywordsResource { get; set; }
        public ActionCategory Category { get; set; }
        public string LicenseId { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActionAttribute : Attribute
    {
        public string Tag { get; set; }
        public Type DefaultActivity { get; set; }
    }

    /// <summary>
    /// Renames a step parameter from an older name when the step is read.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ParameterMap : Attribute
    {
        public string From { get; set; }
        public string To { get; set; }
    }
}

namespace BelveNex.Utilities.UI.Attributes
{
    /// <summary>
    /// The text an enum member is stored as, and the resource that labels it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EnumMarkup : Attribute
    {
        public Type ResourceClass { get; set; }
        public string Parameter { get; set; }
        public string LabelResource { get; set; }
    }
}
