/*
 * On first read, swaps the description key for its resource string.
 */
using System;
using System.ComponentModel;
using System.Resources;
namespace DevExpress.Xpf.Printing {
	[AttributeUsage(AttributeTargets.All)]
	class DevExpressXpfPrintingLocalizedDescriptionAttribute : DescriptionAttribute {
		static ResourceManager rm;
		bool loaded;
		public DevExpressXpfPrintingLocalizedDescriptionAttribute(string name) : base(name) { }
		public override string Description {
			get {
				if (!this.loaded) {
					this.loaded = true;
					if (rm == null) {
						lock (typeof(DevExpressXpfPrintingLocalizedDescriptionAttribute)) {
							if (rm == null)
								rm = new ResourceManager("DevExpress.Xpf.Printing.Descriptions", typeof(DevExpressXpfPrintingLocalizedDescriptionAttribute).Assembly);
						}
					}
					DescriptionValue = rm.GetString(base.Description);
				}
				return base.Description;
			}
		}
	}
}
