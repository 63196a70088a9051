/*
 * Defines the option enumerations that the XML action's steps choose from, plus the numeric error
 * codes those steps report. Every option member carries an EnumMarkup attribute that points at
 * resource class R and gives a Parameter string, so a member is known by that string rather than
 * by its name. Each member's number is given explicitly, so reordering members keeps their values.
 */
using BelveNex.Resources.Plugins.Xml;
using BelveNex.Utilities.UI.Attributes;

namespace BelveNex.Plugins.Xml.Actions
{
    public enum EditMode
{
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "first")]
First = 0,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "all")]
All = 1
    }

    public enum ValidationMode
{
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "wellform")]
WellForm = 0,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "schema")]
Schema = 1,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "dtd")]
DTD = 2
    }

    public enum DatasetType
{
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "text")]
Text = 0,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "attribute")]
Attribute = 1,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "xpath")]
XPath = 2
    }

    public enum KeyContainerLevel
{
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "user")]
User = 0,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "machine")]
Machine = 1
    }

    public enum SignVerifyMode
{
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "keycontainer")]
KeyContainer = 0,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "keyfile")]
KeyFile = 1
    }

    public enum XmlSource
    {
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "existingfile")]
ExistingFile = 0,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "newfile")]
NewFile = 1,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "text")]
Text = 2
    }

    /// <summary>
    /// Skip is 0 here but 1 in NodeExistMode, so these two enums cannot be converted into each
    /// other by number.
    /// </summary>
    public enum NodeNotExistMode
    {
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "skip")]
Skip = 0,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "fail")]
Fail = 1,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "insert_beginning")]
Insert_Beginning = 2,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "insert_end")]
Insert_End = 3
    }

    public enum NodeInsertMode
{
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "beginning")]
Beginning = 0,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "end")]
End = 1,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "after")]
After = 2,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "before")]
Before = 3
    }

    public enum NodeExistMode
{
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "ignore")]
Ignore = 0,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "skip")]
Skip = 1,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "overwrite")]
Overwrite = 2,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "fail")]
Fail = 3
    }

    public enum Provider
{
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "custom")]
Custom = 0,

        /// <summary>
        /// Only this member names a LabelResource in addition to its Parameter.
        /// </summary>
        [EnumMarkup(ResourceClass = typeof(R), LabelResource = "EnumLabelSessionBased", Parameter = "session_based")]
Session_Based = 1
    }

    /// <summary>
    /// The Parameter strings differ from the member names here: New and Original map to "new_file"
    /// and "original_file".
    /// </summary>
    public enum SaveMode
{
        [EnumMarkup(ResourceClass = typeof(R), Parameter = "new_file")]
New = 0,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "original_file")]
Original = 1,

        [EnumMarkup(ResourceClass = typeof(R), Parameter = "variable")]
Variable = 2
    }

    /// <summary>
    /// The codes fall between 28010 and 28031, with gaps, and are not declared in numeric order.
    /// XmlAction.DeclareExceptions registers an ActivityException for every member, so a new code
    /// added here needs a matching entry there.
    /// </summary>
    public enum XmlErrors
    {
        FileNotExist = 28010,
        NodeNotFound = 28020,
        FailAsNodeExist = 28021,
        FileAlreadyExist = 28022,
        ValidationFailed = 28023,
        InvalidXPath = 28024,
        KeyContainerNotExist = 28028,
        VerificationFailed = 28029,
        FailAsNodeNotExist = 28031,
        DatasetNotExist = 28030,

        XmlFailed = 28026
    }
}
