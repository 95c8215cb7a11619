using System;
using System.ComponentModel;
using System.Reflection;
using System.Resources;
namespace DevExpress.Xpf.Ribbon {
    [AttributeUsage(AttributeTargets.All)]
    class DevExpressXpfRibbonLocalizedDescriptionAttribute : DescriptionAttribute {
        static ResourceManager rm;
        bool loaded = false;

        public DevExpressXpfRibbonLocalizedDescriptionAttribute(string name) : base(name) { }

        public override string Description {
            get {
                if (!loaded) {
                    this.loaded = true;
                    if (DevExpressXpfRibbonLocalizedDescriptionAttribute.rm == null) {
                        // Double-checked lock so only one ResourceManager is created and shared by
                        // every instance.
                        lock (typeof(DevExpressXpfRibbonLocalizedDescriptionAttribute)) {
                            if (DevExpressXpfRibbonLocalizedDescriptionAttribute.rm == null)
                                DevExpressXpfRibbonLocalizedDescriptionAttribute.rm = new ResourceManager("DevExpress.Xpf.Ribbon.Descriptions", typeof(DevExpressXpfRibbonLocalizedDescriptionAttribute).Assembly);
                        }
                    }
                    // The key stored by the constructor is read once from base.Description and
                    // replaced with the looked-up text; loaded keeps a later call from using that
                    // text as a new key. A key absent from the resources leaves null as the
                    // description.
                    DescriptionValue = DevExpressXpfRibbonLocalizedDescriptionAttribute.rm.GetString(base.Description);
                }
                return base.Description;
            }
        }
    }

}
