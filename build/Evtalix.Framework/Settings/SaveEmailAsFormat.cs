/*
 * Lists the file formats an email can be saved in, each labelled by a display-name resource key.
 */
using Evtalix.Framework.Settings.Meta;

namespace Evtalix.Framework.Settings
{
    public enum SaveEmailAsFormat
    {
        [EnumDisplayName(DisplayNameResourceKey = "SaveEmailAsFormat_Msg_DisplayName")]
        Msg,

        /// <summary>
        /// The member is named Text, while its resource key uses Txt.
        /// </summary>
        [EnumDisplayName(DisplayNameResourceKey = "SaveEmailAsFormat_Txt_DisplayName")]
        Text,

        [EnumDisplayName(DisplayNameResourceKey = "SaveEmailAsFormat_Html_DisplayName")]
        Html,

        [EnumDisplayName(DisplayNameResourceKey = "SaveEmailAsFormat_Rtf_DisplayName")]
        Rtf
    }    
}
