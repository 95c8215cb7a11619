using System;
using System.ComponentModel;

namespace DevExpress.Xpf {
	#region LocalizedDescription
	
	[AttributeUsage(AttributeTargets.All)]
	class DevExpressXpfGridCoreLocalizedDescriptionAttribute : DescriptionAttribute {
		static System.Resources.ResourceManager rm;
		bool loaded;
        public DevExpressXpfGridCoreLocalizedDescriptionAttribute(string name)
            : base(name)
        {
		}
		public override string Description {
			get {
				if(!loaded) {
					loaded = true;
					if(rm == null) {
						lock(typeof(DevExpressXpfGridCoreLocalizedDescriptionAttribute)) {
							if(rm == null)
								rm = new System.Resources.ResourceManager("DevExpress.Xpf.Grid.Core.Descriptions", typeof(DevExpressXpfGridCoreLocalizedDescriptionAttribute).Assembly);
						}
					}
					DescriptionValue = rm.GetString(base.Description);
				}
				return base.Description;
			}
		}
	}
	
	#endregion
}
