using Caliburn.Micro;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Reflection;
using Evtalix.Framework.Ui.Views.Framework;

namespace Evtalix.Framework.Ui {
    /// <summary>
    /// Application subclass used at design time; it adds no behaviour beyond the base startup.
    /// </summary>
    public class DesignTimeApp : Application {
        protected override void OnStartup(StartupEventArgs e) {
            base.OnStartup(e);
        }
    }
    public class DesignTimeBootstrapper : BootstrapperBase {
        /// <summary>
        /// Passing true to the base constructor selects design-time bootstrapping; DevExpress
        /// conventions must be installed before Initialize so they apply to the views it locates.
        /// </summary>
        public DesignTimeBootstrapper() : base(true) {
            Caliburn.Micro.DevExpress.DXConventions.Install();
            Initialize();
        }

        /// <summary>
        /// Override to tell the framework where to find assemblies to inspect for views.
        /// </summary>
        /// <returns>A list of assemblies to inspect.</returns>
        protected override IEnumerable<Assembly> SelectAssemblies()
        {
            // Adds the assembly holding NotificationsView so its views are found alongside the
            // default assemblies.
            return base.SelectAssemblies().Concat(
                new[] { 
                    typeof(NotificationsView).Assembly 
                });
        }
    }
}
