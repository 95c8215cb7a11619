using System;
using System.Resources;
using System.ComponentModel;
namespace DevExpress.Xpf.Grid {
	[AttributeUsage(AttributeTargets.All)]
	class DevExpressXpfGridLocalizedDescriptionAttribute : DescriptionAttribute {
		static ResourceManager rm;
		bool loaded = false;
		public DevExpressXpfGridLocalizedDescriptionAttribute(string name) : base(name) { }
		public override string Description { 
			get {
                if (!loaded) {
                    // Set first, so the lookup runs only once per attribute instance.
                    loaded = true;
                    // A single ResourceManager is shared by all instances, created under a lock
                    // and checked again inside it.
                    if (rm == null)
                        lock (typeof(DevExpressXpfGridLocalizedDescriptionAttribute))
                            if (rm == null)
                                rm = new ResourceManager("DevExpress.Xpf.Grid.Descriptions", typeof(DevExpressXpfGridLocalizedDescriptionAttribute).Assembly);
                    // base.Description holds the resource key until here; assigning
                    // DescriptionValue replaces it with the translated text that later calls
                    // return.
                    DescriptionValue = rm.GetString(base.Description);
                }
                return base.Description;
            }
        }
    }
}
