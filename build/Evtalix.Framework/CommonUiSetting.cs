using System.ComponentModel;

namespace Evtalix.Framework
{
    /// <summary>
    /// Settings the rich text editors share: the spell checker's culture (empty: the
    /// localization setting) and whether it checks as the user types.
    /// </summary>
    public class CommonUiSetting
    {
        [DefaultValue("")]
        public string SpellCheckCulture { get; set; }

        [DefaultValue(true)]
        public bool SpellCheckAsYouType { get; set; }
    }
}
