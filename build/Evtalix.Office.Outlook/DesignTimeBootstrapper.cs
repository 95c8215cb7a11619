/*
 * Caliburn.Micro bootstrapper used at design time. Its constructor installs the DevExpress
 * conventions and initializes. It adds the assemblies of TaskDetailsViewModel and
 * NotificationsView to the assemblies searched for views and view models.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Caliburn.Micro;
using Evtalix.EasyProjects.Ui;
using Evtalix.EasyProjects.Ui.ViewModels.TaskView;
using Evtalix.Framework.Ui.Views.Framework;
using Caliburn.Micro.DevExpress;

namespace Evtalix.Office.Outlook
{
    public class DesignTimeBootstrapper : BootstrapperBase
    {
        public DesignTimeBootstrapper()
            : base(true)
        {
            DXConventions.Install();
            Initialize();
        }

        protected override IEnumerable<Assembly> SelectAssemblies()
        {
            // Caliburn locates views and view models only in the selected assemblies, so types in
            // these two would otherwise not be found.
            return base.SelectAssemblies().Concat(new[]
            {
                typeof(TaskDetailsViewModel).Assembly,
                typeof(NotificationsView).Assembly
            });
        }
    }
}
