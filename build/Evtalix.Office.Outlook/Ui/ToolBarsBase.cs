/*
 * Builds the add-in's legacy Office command bars for an Outlook explorer. These are a menu on the
 * active menu bar, a product toolbar, a "Convert Into" toolbar, and a Convert Into popup on item
 * context menus. InitializeToolbars must run AddMenu first, because AddMenu stores
 * explorer.CommandBars in _commandBars, which both toolbar builders then read. Each builder looks
 * up its existing bar or control by name, creates it if missing and otherwise deletes its current
 * controls, then adds buttons that call commands on the ribbon view model. Repeated runs therefore
 * rebuild the controls rather than duplicate them. Each builder catches and logs its own
 * exceptions, so one failing bar does not stop the next.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using Brush = System.Drawing.Brush;
using Brushes = System.Drawing.Brushes;
using Evtalix.Office.Outlook.Events;
using Evtalix.Framework.Licensing;
using static Evtalix.Framework.EvtalixApplication;

namespace Evtalix.Office.Outlook.Ui
{
    public partial class Toolbars
    {
        private readonly System.Collections.Generic.List<object> _eventSenders;
        private readonly IProductInfo _productInfo;
        private Microsoft.Office.Interop.Outlook.Explorers _explorers;
        private Microsoft.Office.Core.CommandBars _commandBars;
        private static readonly NLog.Logger _logger = NLog.LogManager.GetLogger("Toolbars");

        /// <summary>
        /// Names the product toolbar and is both the tag and the caption of the menu popup, which
        /// is how AddMenu finds it again; set it before building.
        /// </summary>
        public string ToolbarName;
        /// <summary>
        /// Name of the Convert Into toolbar and tag of the context-menu popup.
        /// </summary>
        public const string ConvertToolbarName = "Convert Into";

        public Toolbars(ServiceRibbonViewModelBase ribbonViewModel, IProductInfo productInfo)
        {
            _eventSenders = new List<object>();

            _ribbonViewModel = ribbonViewModel;
            _productInfo = productInfo;
        }

        void application_ItemContextMenuDisplay(object sender, SelectionWrapper Selection)
        {
            var currentContextMenu = sender as Microsoft.Office.Core.CommandBar;
            //only continue if they right clicked an email or task item
            if (!Selection.MailItems.Any() && !Selection.TaskItems.Any()) return;
            // Added with Before set to the current control count and Temporary true, so Office
            // drops the popup when the application closes.
            var thePopup = (Microsoft.Office.Core.CommandBarPopup)currentContextMenu.Controls.Add(Microsoft.Office.Core.MsoControlType.msoControlPopup, Type.Missing, Type.Missing, currentContextMenu.Controls.Count, true);
            thePopup.Tag = Toolbars.ConvertToolbarName;
            thePopup.BeginGroup = true;
            FillConvertItemPopup(thePopup);
        }

        private void InitializeToolbars(Microsoft.Office.Interop.Outlook.Explorer explorer)
        {
            _logger.Trace("Adding toolbar");

            // Must run first: it assigns _commandBars for the two calls below.
            AddMenu(explorer);

            AddEeasyProjectsToolbar();

            AddConvertIntoToolbar();
        }

        protected virtual void AddConvertIntoToolbar()
        {
            try
            {
                Microsoft.Office.Core.CommandBar bar = null;
                try
                {
                    // The indexer throws when no bar has this name; the empty catch leaves bar
                    // null, which leads to creating it.
                    bar = _commandBars[Toolbars.ConvertToolbarName];
                }
                catch (Exception exInner)
                {
                }

                if (bar == null)
                {
                    // Created non-temporary (last argument false), so the bar persists and a later
                    // run finds it and clears it instead of adding another.
                    bar = _commandBars.Add(Toolbars.ConvertToolbarName, Microsoft.Office.Core.MsoBarPosition.msoBarTop, false, false);
                }
                else
                {
                    // ToList copies the controls first so deleting them does not disturb
                    // enumeration of the live collection.
                    bar.Controls.OfType<Microsoft.Office.Core.CommandBarControl>().ToList().ForEach((control) => control.Delete(Type.Missing));
                }

                // Fresh popup added as a temporary control and handed to the fill hook, which
                // decides its contents.
                var convertIntoPopup = (Microsoft.Office.Core.CommandBarPopup)bar.Controls.Add(Microsoft.Office.Core.MsoControlType.msoControlPopup, Type.Missing, Type.Missing, Type.Missing, true);
                convertIntoPopup.BeginGroup = true;
                FillConvertItemPopup(convertIntoPopup);

                bar.Visible = true;
            }
            catch (Exception e)
            {
                _logger.Warn(e, "An exception occurred while initializing Convert Into toolbar");
            }
        }

        protected virtual void AddEeasyProjectsToolbar()
        {
            try
            {
                Microsoft.Office.Core.CommandBar bar = null;
                try
                {
                    // Same lookup-or-create pattern as the Convert Into bar, keyed on ToolbarName.
                    bar = _commandBars[ToolbarName];
                }
                catch (Exception exInner)
                {
                }

                if (bar == null)
                {
                    bar = _commandBars.Add(ToolbarName, Microsoft.Office.Core.MsoBarPosition.msoBarTop, false, false);
                }
                else
                {
                    bar.Controls.OfType<Microsoft.Office.Core.CommandBarControl>().ToList().ForEach((control) => control.Delete(Type.Missing));
                }

                // Controls appear on the bar in the order they are added here, starting with a
                // button captioned with the product's store display name.
                AddButton(bar, _productInfo.StoreDisplayName, 2083, () => _ribbonViewModel.OpenEpSite(null), false, Microsoft.Office.Core.MsoButtonStyle.msoButtonIconAndCaption);


                //Create a new activity 
                var newActivityPopup = (Microsoft.Office.Core.CommandBarPopup)bar.Controls.Add(Microsoft.Office.Core.MsoControlType.msoControlPopup, Type.Missing, Type.Missing, Type.Missing, true);
                FillNewActivityPopup(newActivityPopup);

                //Refresh data 
                AddButton(bar, "Sync", 1759, () => _ribbonViewModel.Pull(null), true, Microsoft.Office.Core.MsoButtonStyle.msoButtonIconAndCaption);

                AddButton(bar, "Settings", 548, () => _ribbonViewModel.OpenSettings(null), false, Microsoft.Office.Core.MsoButtonStyle.msoButtonAutomatic);

                AddButton(bar, "Time Tracker", 3059, () => _ribbonViewModel.OpenTimeSheet(null), true, Microsoft.Office.Core.MsoButtonStyle.msoButtonAutomatic);

                AddButton(bar, "User Guide", 3998, () => _ribbonViewModel.OpenHelpSite(null), true, Microsoft.Office.Core.MsoButtonStyle.msoButtonAutomatic);

                bar.Visible = true;
            }
            catch (Exception e)
            {
                _logger.Warn(e, "An exception occurred while initializing EasyProjects toolbar");
            }
        }

        protected virtual void AddMenu(Microsoft.Office.Interop.Outlook.Explorer explorer)
        {
            try
            {
                // Stored for AddConvertIntoToolbar and AddEeasyProjectsToolbar; if this method
                // fails before this line, those calls fail and log their own warnings.
                _commandBars = explorer.CommandBars;
                var activeMenuBar = _commandBars.ActiveMenuBar;

                Microsoft.Office.Core.CommandBarPopup searchControl = null;
                try
                {
                    // Looks the popup up by tag; any failure, including a match that is not a
                    // popup, leaves searchControl null so a new one is added.
                    searchControl = (Microsoft.Office.Core.CommandBarPopup)activeMenuBar.FindControl(Type.Missing, Type.Missing, ToolbarName, Type.Missing, Type.Missing);
                }
                catch
                {
                }

                if (searchControl == null)
                {
                    // Inserted at the current control count as a temporary control and tagged so
                    // later runs can find it.
                    searchControl = (Microsoft.Office.Core.CommandBarPopup)activeMenuBar.Controls.Add(Microsoft.Office.Core.MsoControlType.msoControlPopup, Type.Missing, Type.Missing, activeMenuBar.Controls.Count, true);
                    searchControl.Tag = ToolbarName;
                }
                else
                {
                    searchControl.Controls.OfType<Microsoft.Office.Core.CommandBarControl>().ToList().ForEach((control) => control.Delete(Type.Missing));
                }

                // Caption is reset on every run, whether the popup was found or newly created.
                searchControl.Caption = ToolbarName;
                                
                var newActivityPopup = (Microsoft.Office.Core.CommandBarPopup)searchControl.Controls.Add(Microsoft.Office.Core.MsoControlType.msoControlPopup, Type.Missing, Type.Missing, Type.Missing, true);
                this.FillNewActivityPopup(newActivityPopup);

                var convertCommandPopup = (Microsoft.Office.Core.CommandBarPopup)searchControl.Controls.Add(Microsoft.Office.Core.MsoControlType.msoControlPopup, Type.Missing, Type.Missing, Type.Missing, true);
                FillConvertItemPopup(convertCommandPopup);

                AddButton(searchControl, "Browse", 2083, () => _ribbonViewModel.OpenEpSite(null), true, Microsoft.Office.Core.MsoButtonStyle.msoButtonAutomatic);

                AddButton(searchControl, "Sync", 1759, () => _ribbonViewModel.Pull(null), false, Microsoft.Office.Core.MsoButtonStyle.msoButtonIconAndCaption);

                AddButton(searchControl, "Settings", 548, () => _ribbonViewModel.OpenSettings(null), false, Microsoft.Office.Core.MsoButtonStyle.msoButtonAutomatic);
                
                AddButton(searchControl, "User Guide", 3998, () => _ribbonViewModel.OpenHelpSite(null), true, Microsoft.Office.Core.MsoButtonStyle.msoButtonAutomatic);

                // Nested Feedback submenu holding the two buttons below.
                var feedback = (Microsoft.Office.Core.CommandBarPopup)searchControl.Controls.Add(Microsoft.Office.Core.MsoControlType.msoControlPopup, Type.Missing, Type.Missing, Type.Missing, true);
                feedback.Caption = "Feedback";

                AddButton(feedback, "Suggest a Feature", 3795, () => _ribbonViewModel.SuggestAFeature(null), false, Microsoft.Office.Core.MsoButtonStyle.msoButtonAutomatic);

                AddButton(feedback, "Report a Bug", 59, () => _ribbonViewModel.ReportBug(null), false, Microsoft.Office.Core.MsoButtonStyle.msoButtonAutomatic);

                AddButton(searchControl, "About", 487, () => _ribbonViewModel.OpenAbout(null), false, Microsoft.Office.Core.MsoButtonStyle.msoButtonAutomatic);

                searchControl.Visible = true;
            }
            catch (Exception e)
            {
                _logger.Warn(e, "An exception occurred while initializing menu");
            }
        }

        /// <summary>
        /// Empty virtual hook; unless a subclass overrides it, the new-activity popups stay empty.
        /// </summary>
        protected virtual void FillNewActivityPopup(Microsoft.Office.Core.CommandBarPopup newActivityPopup)
        {

        }

        /// <summary>
        /// Empty virtual hook shared by the toolbar, the menu and the context-menu popup; without
        /// an override each Convert Into popup has no items.
        /// </summary>
        protected virtual void FillConvertItemPopup(Microsoft.Office.Core.CommandBarPopup convertIntoPopup)
        {

        }
    }
}
