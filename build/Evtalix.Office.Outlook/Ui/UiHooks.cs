/*
 * Hides built-in Outlook context-menu commands for the connected store. When Autofac starts this
 * component, it subscribes to the folder and store context-menu events. For a folder or store
 * whose id matches the connection's store, it looks up controls by id on the menu's command bar
 * and hides each one it finds. Folder menus lose the delete, rename, move and properties commands,
 * and the store menu loses the control with id 1755.
 */
using Autofac;
using Caliburn.Micro;
using Microsoft.Office.Core;
using Evtalix.Office.Outlook;
using Evtalix.Office.Outlook.Repositories;
using System;
using Evtalix.Office.Common;
using NLog;

namespace Evtalix.Office.Outlook.Ui
{
    public partial class UiHooks : IStartable
    {
        private static readonly Logger _logger = LogManager.GetLogger(nameof(UiHooks));
        private const int DeleteFolderButton = 2500;
        private const int RenameFolderButton = 2512;
        private const int MoveFolderButton = 2506;
        private const int FolderPropertiesButton = 750;

        private readonly OutlookConnection _outlookConnection;
        private readonly IRibbonViewModel _ribbonViewModel;
        public UiHooks(OutlookConnection outlookConnection, OlApplicationWrapper olApp, IRibbonViewModel ribbonViewModel)
        {
            _outlookConnection = outlookConnection;
            _olApp = olApp;
            _ribbonViewModel = ribbonViewModel;
        }
        void FolderContextMenuDisplay(object sender, FolderWrapper folder)
        {
            var commandBar = sender as CommandBar;

            // Runs before the store check, so the ribbon's folder context menu is invalidated for
            // folders of any store.
            _ribbonViewModel.InvalidateFolderContextMenu();

            if(folder.StoreID != _outlookConnection.Store.StoreId)
            {
                return;
            }

            _logger.Trace("FolderContextMenuDisplay event");

            // Errors from the COM lookups, including a sender that is not a CommandBar, are logged
            // as warnings so the menu still opens.
            try
            {
                // Type.Missing fills the optional Type, Tag, Visible and Recursive arguments so
                // only the control id is matched; a null result means the command is absent and it
                // is skipped.
                var buttonDelete = commandBar.FindControl(Type.Missing, DeleteFolderButton, Type.Missing, Type.Missing, Type.Missing);
                if(buttonDelete != null)
                {
                    buttonDelete.Visible = false;
                }

                var buttonRename = commandBar.FindControl(Type.Missing, RenameFolderButton, Type.Missing, Type.Missing, Type.Missing);
                if(buttonRename != null)
                {
                    buttonRename.Visible = false;
                }

                var buttonMove = commandBar.FindControl(Type.Missing, MoveFolderButton, Type.Missing, Type.Missing, Type.Missing);
                if(buttonMove != null)
                {
                    buttonMove.Visible = false;
                }

                var buttonProperties = 
                    commandBar.FindControl(Type.Missing, FolderPropertiesButton, Type.Missing, Type.Missing, Type.Missing);
                if(buttonProperties != null)
                {
                    buttonProperties.Visible = false;
                }
            }
            catch(Exception e)
            {
                _logger.Warn(e, "An exception while disabling folder context menu items");
            }
        }

        void StoreContextMenuDisplay(object sender, string storeId)
        {
            var commandBar = sender as CommandBar;
            if(storeId != _outlookConnection.Store.StoreId)
            {
                return;
            }

            // Unlike the folder handler, invalidation here happens only for the connected store.
            _ribbonViewModel.InvalidateFolderContextMenu();

            _logger.Trace("StoreContextMenuDisplay event");

            try
            {
                var buttonProperties = commandBar.FindControl(Type.Missing, 1755, Type.Missing, Type.Missing, Type.Missing);
                if(buttonProperties != null)
                {
                    buttonProperties.Visible = false;
                }
            }
            catch(Exception e)
            {
                _logger.Warn(e, "An exception while disabling folder context menu items");
            }
        }

        public void Start()
        {
            // Handlers are attached only here, so no menu is altered before Start runs.
            _olApp.FolderContextMenuDisplay += FolderContextMenuDisplay;
            _olApp.StoreContextMenuDisplay += StoreContextMenuDisplay;
            _logger.Trace("Initialized");
        }
    }
}
