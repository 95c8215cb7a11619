using System;
using System.ComponentModel;
using System.Resources;
namespace DevExpress.Xpf.Editors.Localization {
    [AttributeUsage(AttributeTargets.All)]
    internal class DevExpressXpfSpellCheckerLocalizedDescriptionAttribute : DescriptionAttribute {
        static ResourceManager rm;
        bool loaded = false;
        public DevExpressXpfSpellCheckerLocalizedDescriptionAttribute(string name) : base(name) { }
        public override string Description {
            get {
                // The lookup runs once per attribute instance.
                if (!loaded) {
                    loaded = true;
                    if(rm == null) {
                        lock(typeof(DevExpressXpfSpellCheckerLocalizedDescriptionAttribute)) {
                            // Checked again inside the lock so only one thread creates the shared
                            // ResourceManager.
                            if(rm == null)
                                rm = new ResourceManager("DevExpress.Xpf.SpellChecker.Descriptions", typeof(DevExpressXpfSpellCheckerLocalizedDescriptionAttribute).Assembly);
                        }
                    }
                    // DescriptionValue holds the resource key from the constructor until here;
                    // overwriting it makes base.Description return the localized text.
                    DescriptionValue = rm.GetString(base.Description);
                }
                return base.Description;
            }
        }
    }
}
