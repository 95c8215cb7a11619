using System.ComponentModel;

namespace Evtalix.Model
{
    /// <summary>
    /// Defines possible data types (and how values are computed) for custom fields.
    /// </summary>
    public enum FieldType
    {
        /// <summary>
        /// A UTF-8 string.
        /// </summary>
        String,

        /// <summary>
        /// An integer value.
        /// </summary>
        Integer,

        /// <summary>
        /// A numeric string.
        /// </summary>
        [Description("Numeric string")]
        Numeric,

        /// <summary>
        /// UTC date.
        /// </summary>
        Date,

        /// <summary>
        /// A Boolean value.
        /// </summary>
        Boolean,

        /// <summary>
        /// An element of the defined list of strings.
        /// </summary>
        List,

        /// <summary>
        /// A UTF-8 string with transformation rules (e.g. HTML, Textile, Markdown,
        /// etc.).
        /// </summary>
        [Description("Text area")]
        TextArea,

        /// <summary>
        /// A UTF-8 string of predefined transformation rule (e.g. HTML, Textile, Markdown,
        /// etc.).
        /// </summary>
        [Description("Text area rich")]
        TextAreaRich,

        /// <summary>
        /// A UTF-8 string representing a hyperlink.
        /// </summary>
        Hyperlink,

        /// <summary>
        /// A version number...
        /// </summary>
        Version,

        /// <summary>
        /// A user (an Id of a user record).
        /// </summary>
        User,

        /// <summary>
        /// A file.
        /// </summary>
        File,

        /// <summary>
        /// Computed property.
        /// </summary>
        Computed,

        /// <summary>
        /// A decimal number (Integer holds whole numbers).
        /// </summary>
        Decimal,

        /// <summary>
        /// Text values picked from a list, one or several (as List).
        /// </summary>
        TextMultiSelection
    }
}
