/*
 * Handles the ribbon callbacks for the Outlook custom panes, a find-by-number command and a full
 * re-sync. OpenPanes opens or closes the pane manager attached to the current explorer.
 * IsOptionPaneChecked and TogglePaneOptions use reflection to read and write a boolean
 * PanesSettings property named by the control's Tag. InvokeFind stores its running search in
 * _findTask. EnableFindControl and GetFindSupertip read that field to disable the control and show
 * "Searching..." until a continuation clears it.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using Evtalix.EasyProjects.Ui.Events;
using Evtalix.Framework;
using Evtalix.Framework.Events;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui.Events;
using Evtalix.Model;
using Evtalix.Office.Common;
using Evtalix.Office.Outlook.Events;
using Evtalix.Office.Outlook.Properties;
using Evtalix.Services;
using Caliburn.Micro;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Office.Outlook.Ui
{
    public abstract partial class ServiceRibbonViewModelBase : RibbonViewModelBase, IHandle<SettingChanged<ClientSettings>>, IHandle<SyncServiceProgressInfo>, IHandle<ShowMyAssigneeFolderRequest>, IHandle<AppInitialized>
        {
            public void OpenPanes(IRibbonControl sender, bool pressed)
            {
                // The explorer comes from the application wrapper first, then from the sender's
                // context. If neither yields one, explorerAttached is null and the press changes
                // nothing.
                var session = OlApplicationWrapper?.GetActiveExplorer().Wrap() ?? (sender.Context as Explorer)?.Wrap();
                var explorerAttached = ExplorerAttacher?.GetExplorerAttached<CustomPanesManager>(session);

                if (pressed)
                {
                    EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.OpenPanesMenus);
                    explorerAttached?.Open();
                }
                else
                {
                    EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.ClosePanesMenus);
                    explorerAttached?.Close();
                }
            }

            public bool IsOptionPaneChecked(IRibbonControl control)
            {
                var settings = SettingsManager.LoadSettings<PanesSettings>("IsPaneChecked");

                // The control's Tag must be the exact name of a boolean PanesSettings property.
                // For example, Tag "AutoShow_TaskPane" returns that property's stored value.
                return (bool) settings.GetType().GetProperty(control.Tag).GetValue(settings);
            }

            public void TogglePaneOptions(IRibbonControl sender, bool pressed)
            {
                EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.ToggleTaskPaneOption);

                SettingsManager.UpdateSettings<PanesSettings>(x =>
                {
                    // Passing typeof(bool) matches only a property of that name with a bool type.
                    // Any other Tag throws inside the update callback.
                    var property = x.GetType().GetProperty(sender.Tag, typeof(bool));
                    if (property == null)
                        throw new InvalidOperationException($"Boolean option {sender?.Tag} is unknown.");

                    property.SetValue(x, pressed);
                }, "TogglePaneOption");

                    // Only the auto-show option drives the two split-button controls. Invalidating
                    // them makes the ribbon query their state again after the change.
                    if(sender?.Tag == nameof(PanesSettings.AutoShow_TaskPane))
                {
                    RibbonUi.InvalidateControl("buttonAutoShowSplitButton");
                    RibbonUi.InvalidateControl("buttonAutoShowSplitButtonMenu");
                }

            }

            public bool EnableFindControl(IRibbonControl sender)
            {
                // The control stays disabled while a search runs (_findTask non-null) or while
                // sync-all is unavailable.
                return GetCanSyncAll() && _findTask == null;
            }

            public string GetFindSupertip(IRibbonControl sender)
            {
                return _findTask == null
                    ? getSupertip(sender)
                    : "Searching...";
            }

            private void InvokeFind(int findNum)
            {
                // Both fields are set on the UI thread. This means _findTask is assigned before
                // InvalidateFolderContextMenu makes the ribbon ask EnableFindControl again.
                PlatformProvider.Current.OnUIThread(() =>
                {
                    _findingText = _findText;
                    _findTask = Task.Run(async () =>
                    {
                        // The number is first matched against local Outlook tasks. A hit is
                        // displayed directly, without contacting the service.
                        var localTask = OlConnection.Tasks.Get(findNum)?.FirstOrDefault();

                        if (localTask != null)
                        {
                            localTask.Display();
                            CleanFindById();
                        }
                        else
                        {
                            var connection = await _connection();
                            var task = await connection.Cache.ActivityNames.TryGetById(findNum.ToStringId());
                            // A missing activity or an empty id counts as not found. The user sees
                            // the typed text in a warning and the search ends.
                            if (task == null || task.Id.IsEmptyId())
                            {
                                MessageBox.Show(
                                    string.Format(OlResx.DisplayRequest_NotFoundById, _findText),
                                        OlResx.DisplayRequest_NotFoundById_Title, MessageBoxButton.OK,
                                        MessageBoxImage.Exclamation);
                                CleanFindById();
                                return;
                            }

                            // A fresh connection is awaited again before the details are
                            // requested.
                            connection = await _connection();
                            var details = await connection.Ui.GetActivityDetails(task.Id);

                            PublishEvent(new ShowActivityEvent { Activity = details.Activity });
                            CleanFindById();
                        }
                    });

                    InvalidateFolderContextMenu();
                    // A continuation with no options runs whether the search succeeded, faulted or
                    // was cancelled. The fields are therefore always cleared and the find control
                    // re-enabled.
                    _findTask.ContinueWith(o =>
                    {
                        _findTask = null;
                        _findingText = null;
                        InvalidateFolderContextMenu();
                    });
                });
            }

            private async Task RequestFullReSync()
            {
                EvtalixApplication.Telemetry.TrackPageView(TelemetryViews.FullReSync);

                // If the settings are not configured, the settings view opens and no caches are
                // touched.
                if (Settings.IsNotConfigured)
                {
                    PublishEvent(new ShowSettingsEvent());
                    return;
                }

                // Both project-name caches are invalidated, each awaited in turn, before
                // FullReSyncRequest is published.
                await (await _connection()).Cache.ProjectsNames.InvalidateCache();
                await (await _connection()).Cache.VisibleProjectsNames.InvalidateCache();

                EventAggregator.PublishOnBackgroundThread(new FullReSyncRequest());
            }
        }
}
