using System;
using System.IO;
using Evtalix.Office.Outlook.Ui;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;

namespace Evtalix.Office.Outlook.Addin.EasyProjects
{
    /// <summary>
    /// The add-in's ribbon: the XML of Outlook's main window (EasyProjectsRibbon.xml) whose
    /// controls call the callbacks of ServiceRibbonViewModelBase by name. Office asks for it before
    /// the add-in's delayed start, so it is created first and the container fills its services
    /// afterwards.
    /// </summary>
    public class EasyProjectsRibbonViewModel : ServiceRibbonViewModelBase
    {
        /// <summary>
        /// The ribbon of Outlook's main window; the inspectors' ribbons are left as they are.
        /// </summary>
        private const string ExplorerRibbonId = "Microsoft.Outlook.Explorer";

        public override string GetTabTitle()
        {
            return "Easy Projects";
        }

        public override string GetCustomUI(string RibbonID)
        {
            if (RibbonID != ExplorerRibbonId)
            {
                return null;
            }

            using (var stream = typeof(EasyProjectsRibbonViewModel).Assembly.GetManifestResourceStream(typeof(EasyProjectsRibbonViewModel), "EasyProjectsRibbon.xml"))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// The time menu (Evtalix.TrackItemContextMenu) is shown for a selection of items, which is
        /// what SubmitToTimeSheet logs time for.
        /// </summary>
        protected override Predicate<MenuContext> OlTrackItemMenuViewPattern => context =>
            context.Context is Selection selection && selection.Count >= 1;

        protected override void InitPatternMap(IRibbonUI ribbonUi)
        {
            base.InitPatternMap(ribbonUi);
            PatternMap.Add("Evtalix.TrackItemContextMenu", OlTrackItemMenuViewPattern);
        }
    }
}
