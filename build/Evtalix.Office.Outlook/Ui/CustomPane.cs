/*
 * Hosts a LinkedTaskUserControl in an Outlook custom task pane and decides when that pane is shown
 * for the current selection. The constructor builds the pane on the application dispatcher,
 * restores its width and dock position from PanesSettings, and writes them back whenever they
 * change. SelectItems passes the first selected item to SelectItem. SelectItem turns it into a
 * link with GetItemLink, works out visibility from the settings, the pin state, the link itself
 * and a per-explorer closed flag, and then loads the link into the control. The
 * _visibleChangedByCode flag keeps visibility changes made by this class from being stored as user
 * choices.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Evtalix.Framework;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Ui.Panels;
using Evtalix.Framework.Settings;
using Caliburn.Micro;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools;
using NLog;
using AddinItemsFilter = Evtalix.Office.Common.AddinItemsFilter;
using Control = System.Windows.Forms.Control;
using Exception = System.Exception;

namespace Evtalix.Office.Outlook.Ui
{
    public partial class CustomPane : NotifyObjectBase, IDisposable
    {
        private static readonly Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        private LinkedTaskUserControl _control;

        private readonly ISettingsProvider<PanesSettings> _settingsProvider;
        /// <summary>
        /// Cached copy from ReloadSettings, read by the constructor and SelectItem; within this
        /// class only ReloadSettings refreshes it.
        /// </summary>
        private PanesSettings _settings;
        /// <summary>
        /// Set when the user hides the pane while more than one explorer is open. It makes
        /// SelectItem keep the pane hidden until Open clears it.
        /// </summary>
        private bool _paneClosedForCurrentExplorer;

        private CustomTaskPane _taskPane;
        private bool disposed;
        /// <summary>
        /// True while the IsVisible setter or Dispose changes visibility, so the IsVisible change
        /// handler ignores those changes.
        /// </summary>
        private bool _visibleChangedByCode;

        public CustomPane(OlApplicationWrapper applicationWrapper, Evtalix.Office.Outlook.ExplorerWrapper explorer, string name, ISettingsProvider<PanesSettings> settingsProvider)
        {
            _applicationWrapper = applicationWrapper;
            _settingsProvider = settingsProvider;
            // Settings must be loaded before the dispatcher block reads Pane_Width and
            // DockPosition.
            ReloadSettings();

            _logger.TraceCall(".ctor");
            _logger.DoInApplicationDispatcher(() =>
            {
                try
                {
                    // The wait cursor stays on while the pane is built; the finally block always
                    // resets it, even if creation throws.
                    Mouse.OverrideCursor = Cursors.Wait;
                    _control = new LinkedTaskUserControl();
                    TaskPane = _applicationWrapper.CustomTaskPanes.Add(_control, name, explorer.GetInstanceForCustomTaskPane());
                    TaskPane.Width = _settings.Pane_Width;
                    TaskPane.DockPosition = _settings.DockPosition;
                    // Re-raises pane visibility changes as IsVisible property changes, so the
                    // IfChanged handler below sees the user closing the pane.
                    TaskPane.VisibleChanged += delegate { NotifyOfPropertyChange(() => IsVisible); };
                    TaskPane.DockPositionChanged += delegate(object sender, EventArgs args)
                    {
                        _settingsProvider.UpdateSettings(x => { x.DockPosition = TaskPane.DockPosition; }, ".ctor");
                    };
                    // Width is saved from the control's SizeChanged, so a resize of the pane by
                    // the user is persisted through its hosted control.
                    _control.SizeChanged += delegate(object sender, EventArgs args)
                    {
                        _settingsProvider.UpdateSettings(x => { x.Pane_Width = TaskPane.Width; }, ".ctor");
                    };
                }
                catch (Exception e)
                {
                    Evtalix.Framework.EvtalixApplication.Telemetry.TrackAsCriticalException(e, "CustomPane.ctor()");
                    _logger.Error(e, "An error in CustomPane.ctor()");
                    // Rethrown after telemetry and logging, so the failure is not swallowed inside
                    // the dispatcher call.
                    throw;
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }
            }, ".ctor");
            // With one explorer, a user hide stores ShowLinkedTaskPane = false, and a user show
            // stores nothing. With several explorers only this pane is marked closed, and the
            // shared setting stays unchanged.
            this.IfChanged(
                x => x.IsVisible).Do(p =>
                {
                    if (_visibleChangedByCode)
                    {
                        return;
                    }
                    if (_applicationWrapper.Explorers.Count == 1)
                    {                        
                        if (IsVisible)
                        {
                            return;
                        }
                        _settingsProvider.UpdateSettings(x => { x.ShowLinkedTaskPane = IsVisible; }, ".ctor");
                    }
                    else
                    {
                        _paneClosedForCurrentExplorer = true;
                    }
                }
            );
        }

        public void ReloadSettings()
        {
            _settings = _settingsProvider.Get("ReloadSettings");
        }

        public bool IsVisible
        {
            get
            {
                try
                {
                    // Any exception reading the pane is reported as non-critical, and the pane is
                    // treated as hidden.
                    return TaskPane.Visible;
                }
                catch (Exception e)
                {
                    EvtalixApplication.Telemetry.TrackAsNonCriticalException(e, "getting TaskPane.Visible");
                    _logger.Warn(e, "An error when getting TaskPane.Visible");
                    return false;
                }
            }
            set
            {
                // No-op when already in the requested state, so selection is not cleared and
                // nothing is notified again.
                if (IsVisible == value)
                {
                    return;
                }
                _logger.DoInApplicationDispatcher(() =>
                {
                    try
                    {
                        _visibleChangedByCode = true;
                        if (!value)
                        {
                            // Clears the control's item before hiding, so the hidden pane does not
                            // keep the last item loaded.
                            ClearSelection();
                        }
                        TaskPane.Visible = value;
                        NotifyOfPropertyChange(() => IsVisible);
                    }
                    catch (Exception e)
                    {
                        EvtalixApplication.Telemetry.TrackAsNonCriticalException(e, "setting TaskPane.Visible");
                        _logger.Warn(e, "An error when setting TaskPane.Visible");
                    }
                    finally
                    {
                        // Reset in finally so a failed change does not leave later user changes
                        // ignored.
                        _visibleChangedByCode = false;
                    }
                }, "IsVisible");
            }
        }

        private void ClearSelection()
        {
            _control?.SelectItem(null);
        }

        protected void SelectItem(object item, bool force)
        {
            var link = GetItemLink(item);
            // An item counts as a company task when its link has a non-empty SubjectId, is a store
            // item or AutoShow_TaskPane is on, and is not a store task item.
            var isACompanyTask = link != null && IdExtensions.IsNotEmptyOrNullId(link?.SubjectId) && (link.IsStoreItem || _settings.AutoShow_TaskPane) && !link.IsStoreTaskItem;
            var newVisible = IsVisible;
            // Order of precedence: ShowLinkedTaskPane, force or pinned shows the pane; otherwise a
            // company task shows it; otherwise AutoHide hides it; otherwise the current state is
            // kept. For example, with all of these false except AutoHide, an unlinked mail hides
            // the pane.
            if (_settings.ShowLinkedTaskPane | force || _control.IsPinned)
            {
                newVisible = true;
            }
            else if (isACompanyTask)
            {
                newVisible = true;
            }
            else if (_settings.AutoHide)
            {
                newVisible = false;
            }
            // A per-explorer close overrides every case above, including force and pinning.
            if (_paneClosedForCurrentExplorer)
            {
                newVisible = false;         
            }
            IsVisible = newVisible;
            // The item is loaded only when the pane ends up visible. It runs in the background
            // with a fresh link, and any error opens the bug report window.
            if (IsVisible)
                _logger.DoAndHandleAsCriticalExceptionInBackground(() =>
                {
                    try
                    {
                        _control?.SelectItem(GetItemLink(item));
                    }
                    catch (Exception e)
                    {
                        Evtalix.Framework.Ui.ReportABugListener.ShowReportBugWindow(e);
                    }
                },
                    "SelectItem", false, false);
        }

        /// <summary>
        /// MailItems always map to a link. Appointments and posts map only with the product's
        /// message classes, task items only when AddinItemsFilter accepts them, and anything else
        /// gives null.
        /// </summary>
        private PaneItemLink GetItemLink(object item)
        {
            if (item == null)
            {
                return null;
            }
            var mailItem = item as MailItem;
            if (mailItem != null)
            {
                return new MailItemLink(mailItem);
            }
            
            var appointmentItem = item as AppointmentItem;
            if (appointmentItem != null && appointmentItem.MessageClass == Framework.Licensing.ProductInfo.Current.TaskCalendarEventMessageClass)
            {
                return new BaseAdapterLink<TaskCalendarEventAdapter>(new TaskCalendarEventAdapter(appointmentItem));
            }

            var postItem = item as PostItem;
            if (postItem != null && postItem.MessageClass == Framework.Licensing.ProductInfo.Current.PostMessageClass)
            {
                return new BaseAdapterLink<PostAdapter>(new PostAdapter(postItem));
            }

            if (AddinItemsFilter.IsValidItem(item))
            {
                return new BaseAdapterLink<TaskAdapter>(new TaskAdapter((TaskItem)item, true));
            }
            
            return null;
        }

        /// <summary>
        /// Clears the per-explorer close so the next SelectItem may show the pane again.
        /// </summary>
        public void Open()
        {
            _paneClosedForCurrentExplorer = false;
        }

        public virtual void SelectItems(System.Collections.Generic.IList<object> items, bool force = false)
        {
            // An empty selection clears the control's item but leaves the pane's visibility as it
            // is.
            if (!items.Any())
            {
                ClearSelection();
            }
            else
            {
                // Only the first item of a multi-selection is shown.
                items?
                .Take(1)
                .Apply(o => SelectItem(o, force)
                );
            }
        }

        internal CustomTaskPane TaskPane
        {
            get { return _taskPane; }
            set
            {
                if (Equals(_taskPane, value))
                {
                    return;
                }
                _taskPane = value;
                NotifyOfPropertyChange("TaskPane");
            }
        }

        public void Dispose()
        {
            // A second call returns at once. Because disposed is set in finally, a Dispose that
            // failed part-way also counts as done.
            if (disposed)
            {
                return;
            }
            _logger.DoInApplicationDispatcher(() =>
            {
                try
                {
                    // Keeps the visibility change caused by removing the pane from being stored as
                    // a user choice.
                    _visibleChangedByCode = true;
                    if (TaskPane != null)
                    {
                        try
                        {
                            // The pane is disposed whether or not Remove found it in the
                            // collection.
                            if (_applicationWrapper.CustomTaskPanes.Remove(TaskPane))
                                _logger.Debug("Pane removed.");
                            else
                                _logger.Debug("Pane to remove not found.");
                            TaskPane.Dispose();
                        }
                        catch (ObjectDisposedException objectDisposedException)
                        {
                            _logger.Warn(objectDisposedException, "An error in TaskPane.Dispose()");
                        }
                        TaskPane = null;

                    }
                    try
                    {
                        _control?.Dispose();
                    }
                    catch (ObjectDisposedException objectDisposedException)
                    {
                        _logger.Warn(objectDisposedException, "An error in _control.Dispose()");
                    }
                    _control = null;
                }
                catch (ObjectDisposedException objectDisposedException)
                {
                    EvtalixApplication.Telemetry.TrackAsNonCriticalException(objectDisposedException, "CustomPane.Dispose()");
                    _logger.Warn(objectDisposedException, "An error in CustomPane.Dispose()");
                }
                catch (Exception e)
                {
                    EvtalixApplication.Telemetry.TrackAsNonCriticalException(e, "CustomPane.Dispose()");
                    _logger.Warn(e, "An error in CustomPane.Dispose()");
                }
                finally
                {
                    _visibleChangedByCode = false;
                    disposed = true;
                }
            }, "Dispose");
        }
    }
}
