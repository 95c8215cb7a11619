/*
 * Connects Outlook item events for task items and calendar-event items to the add-in's task and
 * appointment handlers, which can cancel the Outlook delete, write or open. The constructor
 * subscribes to application events. On each selection change, the release actions stored for that
 * explorer are run and replaced by new ones that ListenItem returns for the newly selected managed
 * items. Closing an explorer runs and drops the actions of every explorer that is no longer open.
 * Opening a calendar-event item is cancelled and becomes an ActivityEdit display request. While
 * the Suppressor flags are set for a task id, the handlers skip that item.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Evtalix.Framework.Ui;
using Evtalix.Office.Common;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Extensions;
using Evtalix.Office.Outlook.Extensions.ComCleanup;
using Caliburn.Micro;
using Microsoft.Office.Interop.Outlook;
using NLog;
using Autofac;
using Evtalix.TimeTracker.Addin;
using Evtalix.Office.Outlook.Events;
using Action = System.Action;

namespace Evtalix.Office.Outlook.Ui {
  public partial class TaskItemListener : IStartable {

    private static readonly Logger _logger = NLog.LogManager.GetCurrentClassLogger();

    private readonly OlApplicationWrapper _olApp;
    /// <summary>
    /// Holds, per explorer wrapper, the release actions of the item subscriptions made for its
    /// current selection. Running and clearing a list detaches those subscriptions.
    /// </summary>
    private readonly ConcurrentDictionary<ExplorerWrapper, List<Action>> _subscribedItems = new ConcurrentDictionary<ExplorerWrapper, List<Action>>();
    private readonly TaskItemEventHandler _taskItemEventHandler;
    private readonly AppointmentItemEventHandler _appointmentItemEventHandler;
    private readonly TaskItemInlineChangesObserver _inlineChangesObserver;
    private readonly IEventAggregator _eventAggregator;

    public TaskItemListener(OlApplicationWrapper olApp,
                            TaskItemEventHandler taskItemEventHandler,
                            AppointmentItemEventHandler appointmentItemEventHandler,
                            TaskItemInlineChangesObserver inlineChangesObserver,
                            IEventAggregator eventAggregator) {

      _olApp = olApp;
      _taskItemEventHandler = taskItemEventHandler;
      _appointmentItemEventHandler = appointmentItemEventHandler;
      _inlineChangesObserver = inlineChangesObserver;
      _eventAggregator = eventAggregator;

      // Subscribing here rather than in Start means listening begins as soon as the instance is
      // constructed.
      olApp.ItemSelected += OlAppOnItemSelected;
      olApp.ExplorerClosed += OlAppOnExplorerClosed;
      olApp.BeforeAddinItemDelete += OlAppOnBeforeItemDelete;
      olApp.NewInspector += OlAppOnNewInspector;
    }

    // Cancel open for TaskCalendarEventAdapter Items
    private void OlAppOnNewInspector(object sender, InspectorWrapper inspectorWrapper) {

      // Items that are not AppointmentItem, such as tasks or mail, give null here and are ignored.
      var item = inspectorWrapper.Inspector.CurrentItem as AppointmentItem;

      if (item == null)
        return;

      if (!AddinItemsFilter.IsValidTaskCalendarEventAdapterItem(item))
        return;

      if (!AddinItemsFilter.IsManagedByAddinItemFolder(item))
        return;

      // The inspector and the item are both closed with olDiscard, so no save prompt appears. The
      // item is then opened through the add-in's own edit view by its adapter Id, before the
      // adapter is disposed.
      using (var adapter = new TaskCalendarEventAdapter(item)) {

        _logger.Debug<TaskCalendarEventAdapter>("TaskCalendarEventAdapter Open canceled for {0}", adapter);
        inspectorWrapper.Inspector.Close(OlInspectorClose.olDiscard);
        ((_AppointmentItem)item).Close(OlInspectorClose.olDiscard);

        _eventAggregator.PublishOnBackgroundThread(new DisplayRequest(DisplayRequest.RequestType.ActivityEdit) { Id = adapter.Id });
      }
    }

    private void OlAppOnExplorerClosed(object sender, System.EventArgs args) {

      // check if our explorer hash is still present
      var hashes = _olApp.Explorers.ComLinq<Explorer>().Select(x => x.Wrap().HashCode).ToList();
      // Iterates a snapshot, so entries can be removed from the dictionary inside the loop.
      foreach (var explHashKeyPair in _subscribedItems.ToList()) {

        if (!hashes.Contains(explHashKeyPair.Key.HashCode)) {

          var actions = explHashKeyPair.Value;
          // release handlers
          foreach (var action in actions)
            action();

          // The list is cleared as well as removed, so any other holder of the same list sees it
          // empty.
          actions.Clear();
          _subscribedItems.TryRemove(explHashKeyPair.Key, out _);
        }
      }
    }

    private void OlAppOnItemSelected(object sender, Tuple<ExplorerWrapper, SelectionWrapper> tuple) {

      List<Action> actions;
      if (tuple.Item1 == null) {

        // used when closing explorer to release all handlers
        actions = _subscribedItems.SelectMany(x => x.Value).ToList();
      }
      else {
        // The first selection in an explorer creates its empty list. Later selections get the same
        // list instance, which is what the lock below synchronises on.
        actions = _subscribedItems.GetOrAdd(tuple.Item1, explWrapper => new List<Action>());
      }

      // Runs a copy of the old release actions, clears them, then registers new listeners. This
      // ensures an item is never left subscribed from a previous selection.
      lock (actions) {

        foreach (var action in actions.ToArray())
          action();

        actions.Clear();

        _logger.Info($"{tuple.Item2} selected.");

        // Each managed item is cast to the event interface. The action ListenItem returns is kept
        // so the next selection or explorer close can undo it.
        foreach (var managedItem in tuple.Item2.ManagedItems)
          actions.Add(ListenItem((ItemEvents_10_Event)managedItem));
      }
    }

    /// <summary>
    /// This is to release COM objects captured as property values. 
    /// Mail item's property may not release once the object is no longer available [Workaround]
    /// </summary>
    public void DebugItems() {
      OutlookExtensions.ReleaseCOMObjects();
    }



    /// <summary>
    /// Reacts to an inline property edit on a managed task. It skips the item when global or
    /// inline-edit suppression is active for its task id, and otherwise hands the adapter and
    /// property name to the inline changes observer.
    /// </summary>
    private void ItemPropertyChange(ItemEvents_10_Event item, string name) {

      _logger.DoWithReport(() => {

        if (!AddinItemsFilter.IsValidItem(item))
          return;

        using (var adapter = new TaskAdapter(((TaskItem)item), true)) {

          if (Suppressor.Global.IsSuppressedFor(adapter.TaskId) || Suppressor.InlineEdit.IsSuppressedFor(adapter.TaskId))
            return;

          _inlineChangesObserver.ProcessPropertyChange(adapter, name);
        }
      }, nameof(ItemPropertyChange));
    }

    /// <summary>
    /// Delete may be canceled using ref bool cancelRef parameter.
    /// </summary>
    private void ItemBeforeDelete(ItemEvents_10_Event item, ref bool cancelRef) {

      // A local flag is used because a ref parameter cannot be captured inside the lambda passed
      // to DoWithReport.
      var cancel = false;
      _logger.DoWithReport(() => {

        TaskItem task;
        // Calendar-event path: a true result from OnBeforeDelete cancels at once, without calling
        // OnDelete. Otherwise OnDelete runs under the progress dialog and its result decides.
        if (AddinItemsFilter.IsValidTaskCalendarEventAdapterItem(item)) {

          using (var adapter = new TaskCalendarEventAdapter(((AppointmentItem)item))) {

            var taskId = adapter.TaskId;
            if (Suppressor.Global.IsSuppressedFor(taskId) || Suppressor.InlineEdit.IsSuppressedFor(taskId))
              return;

            if (_appointmentItemEventHandler.OnBeforeDelete(adapter)) {

              _logger.Debug<TaskCalendarEventAdapter>("ItemBeforeDelete canceled for {0}", adapter);
              cancel = true;
              return;
            }

            var onDeleteTaskCancel = false;
            // The async lambda stores the handler's result in the captured flag, which is read on
            // the next line.
            _olApp.ExecuteWithProgressDialogForActiveExplorer(async () =>
                    onDeleteTaskCancel = await _appointmentItemEventHandler.OnDelete(adapter),
                                                              _logger, nameof(ItemBeforeDelete));
            if (onDeleteTaskCancel) {

              _logger.Debug<TaskCalendarEventAdapter>("OnDelete canceled for {0}", adapter);
              cancel = true;
            }
          }
          return;
        }
        else if (AddinItemsFilter.IsValidItem(item)) {

          task = (TaskItem)item;
        }
        else {
          return;
        }

        using (var taskAdapter = new TaskAdapter(task, true)) {

          // Unlike the calendar-event path, only global suppression is checked for tasks before
          // deleting.
          if (Suppressor.Global.IsSuppressedFor(taskAdapter.TaskId))
            return;

          var onBeforeDeleteTaskCancel = false;
          // For tasks, OnBeforeDelete is asynchronous and also runs under the progress dialog. A
          // true result ends processing before OnDelete is called.
          _olApp.ExecuteWithProgressDialogForActiveExplorer(async () =>
                  onBeforeDeleteTaskCancel = await _taskItemEventHandler.OnBeforeDelete(taskAdapter), _logger, nameof(ItemBeforeDelete));
          if (onBeforeDeleteTaskCancel) {

            _logger.Debug<TaskAdapter>("ItemBeforeDelete canceled for {0}", taskAdapter);
            cancel = true;
            return;
          }

          var onDeleteTaskCancel = false;
          _olApp.ExecuteWithProgressDialogForActiveExplorer(async () => 
                  onDeleteTaskCancel = await _taskItemEventHandler.OnDelete(taskAdapter), _logger, nameof(ItemBeforeDelete));
          if (onDeleteTaskCancel) {

            _logger.Debug<TaskAdapter>("OnDelete canceled for {0}", taskAdapter);
            cancel = true;
          }
        }
      }, nameof(ItemBeforeDelete));

      // The ref value is only ever set to true, so a cancel already requested by the caller is
      // kept.
      if (cancel) {
        cancelRef = true;
      }
    }

    private void OlAppOnBeforeItemDelete(object sender, CancelMoveEventArgs<object, FolderWrapper, FolderWrapper> cancelMoveEventArgs) {

      // Values that are not item event sources leave Cancel unchanged.
      if (cancelMoveEventArgs.Value is ItemEvents_10_Event item) {

        var cancel = false;
        ItemBeforeDelete(item, ref cancel);
        // Cancel is overwritten with the listener's decision, which may set it back to false.
        cancelMoveEventArgs.Cancel = cancel;
      }
    }


    /// <summary>
    /// Open may be canceled using ref bool cancelRef parameter.
    /// </summary>
    /// <param name="cancelRef">If external code sets this to true, Open will be canceled</param>
    private void ItemOpen(ItemEvents_10_Event item, ref bool cancelRef) {

      var cancel = false;
      _logger.DoWithReport(() => {

        // Unlike the inspector path, no folder check is made here. Any valid calendar-event item
        // has its open cancelled.
        if (!AddinItemsFilter.IsValidTaskCalendarEventAdapterItem(item))
          return;

        using (var adapter = new TaskCalendarEventAdapter(((AppointmentItem)item))) {
          
          _logger.Debug<TaskCalendarEventAdapter>("TaskCalendarEventAdapter Open canceled for {0}", adapter);
          cancel = true;

          _eventAggregator.PublishOnBackgroundThread(new DisplayRequest(DisplayRequest.RequestType.ActivityEdit) {Id = adapter.Id});
        }

      }, nameof(ItemOpen));

      if (cancel) {
        cancelRef = true;
      }
    }

    /// <summary>
    /// Item close may be canceled using ref bool cancelRef parameter.
    /// </summary>
    private void ItemClose(ItemEvents_10_Event item, ref bool cancelRef) {
    }


    /// <summary>
    /// Item write may be canceled using ref bool cancelRef parameter.
    /// </summary>
    private void ItemWrite(ItemEvents_10_Event item, ref bool cancelRef) {

      var cancel = false;
      _logger.DoWithReport(() => {

        TaskItem task;

        // Calendar-event items are handled here only when their folder is managed by the add-in.
        // Others fall through to the task validity check.
        if (AddinItemsFilter.IsValidTaskCalendarEventAdapterItem(item) && AddinItemsFilter.IsManagedByAddinItemFolder(item)) {

          using (var adapter = new TaskCalendarEventAdapter(((AppointmentItem)item))) {

            if (Suppressor.Global.IsSuppressedFor(adapter.TaskId) || Suppressor.InlineEdit.IsSuppressedFor(adapter.TaskId))
              return;

            var onWriteTaskCancel = false;
            _olApp.ExecuteWithProgressDialogForActiveExplorer(async () =>
                    onWriteTaskCancel = await _appointmentItemEventHandler.OnWrite(adapter), _logger, nameof(ItemWrite));
            if (onWriteTaskCancel) {

              _logger.Debug<TaskCalendarEventAdapter>("ItemWrite canceled for {0}", adapter);
              cancel = true;
            }
          }
          return;
        }
        else if (AddinItemsFilter.IsValidItem(item)) {
          task = (TaskItem)item;
        }
        else {
          return;
        }

        using (var taskAdapter = new TaskAdapter(task, true)) {

          if (Suppressor.Global.IsSuppressedFor(taskAdapter.TaskId))
            return;

          // Inline-edit suppression is logged at trace level before the write is let through
          // unhandled.
          if (Suppressor.InlineEdit.IsSuppressedFor(taskAdapter.TaskId)) {
            _logger.Trace<TaskAdapter>("InlineEdit Suppressed ItemWrite. [{0}]", taskAdapter);
            return;
          }

          var onWriteTaskCancel = false;
          // The write is cancelled only when OnWrite for the task reports true.
          _olApp.ExecuteWithProgressDialogForActiveExplorer(async () =>
                  onWriteTaskCancel = await _taskItemEventHandler.OnWrite(taskAdapter), _logger, nameof(ItemWrite));
          if (onWriteTaskCancel) {

            _logger.Debug<TaskAdapter>("ItemWrite canceled for {0}", taskAdapter);
            cancel = true;
          }
        }
      }, nameof(ItemWrite));

      if (cancel) {
        cancelRef = true;
      }
    }

    /// <summary>
    /// Autofac calls Start on IStartable components when the container is built. This creates the
    /// listener, and with it the subscriptions above, at startup; the method itself has nothing
    /// more to do.
    /// </summary>
    public void Start() {
    }
  }
}
