/*
 * Builds and maintains the custom table views of the Outlook task folders this code creates.
 * Folder creation and ResetViews both run SetupViews, which classifies the folder and builds a
 * detailed and a simple view through SetupView. Each view starts from CreateTableView, which
 * strips the default columns down to one icon column, and then gets its columns from
 * SetupDetailedView or SetupSimpleView via InsertColumn. The product flags on ProductInfo.Current
 * (IsEp, IsRedmine, IsJira) and the folder kind decide which columns appear and in what order. The
 * default view is applied last so that it ends up active, and ClearViews and ResetChildsViews walk
 * child folders to repeat the work below this one.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Evtalix.Framework;
using Evtalix.Framework.Licensing;
using Evtalix.Framework.Settings;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Extensions;
using Caliburn.Micro;
using Microsoft.Office.Interop.Outlook;
using NLog;
using stdole;
using MAPIFolder = Microsoft.Office.Interop.Outlook.MAPIFolder;
using OlDefaultFolders = Microsoft.Office.Interop.Outlook.OlDefaultFolders;
using TableView = Microsoft.Office.Interop.Outlook.TableView;

namespace Evtalix.Office.Outlook.Folders {
  /// <summary>
  /// Base for task folders whose views are managed here; the folder is created with the Tasks
  /// default-folder type, so Outlook treats items in it as tasks.
  /// </summary>
  public abstract class TasksFolderBase : AutoCreatedFolderWrapper {
    private static readonly Logger Logger = LogManager.GetLogger(nameof (TasksFolderBase));
    /// <summary>
    /// DASL property names used directly as built-in view columns and as sort and group keys; they
    /// go to ViewFields.Add unencoded, unlike the user-defined names passed through InsertColumn.
    /// </summary>
    private const string CompleteProperty = "http://schemas.microsoft.com/mapi/id/{00062003-0000-0000-C000-000000000046}/811c000b";
    private const string PercentCompleteProperty = "http://schemas.microsoft.com/mapi/id/{00062003-0000-0000-C000-000000000046}/81020005";
    private const string IconProperty = "http://schemas.microsoft.com/mapi/proptag/0x0fff0102";
    private const string PriorityProperty = "urn:schemas:httpmail:importance";
    private const string AttachmentProperty = "urn:schemas:httpmail:hasattachment";
    private const string SubjectProperty = "urn:schemas:httpmail:subject";
    private const string StatusProperty = "http://schemas.microsoft.com/mapi/id/{00062003-0000-0000-C000-000000000046}/81010003";
    private const string DueDateProperty = "http://schemas.microsoft.com/mapi/id/{00062003-0000-0000-C000-000000000046}/81050040";
    private const string ModifiedProperty = "DAV:getlastmodified";
    private const string DateCompletedProperty = "http://schemas.microsoft.com/mapi/id/{00062003-0000-0000-C000-000000000046}/810f0040";
    private const string CategoriesProperty = "urn:schemas-microsoft-com:office:office#Keywords";
    private const string ContactsProperty = "http://schemas.microsoft.com/mapi/id/{00062008-0000-0000-C000-000000000046}/8586001f";
    private const string FlagStatusProperty = "http://schemas.microsoft.com/mapi/proptag/0x10900003";
    private const string StartDateProperty = "http://schemas.microsoft.com/mapi/id/{00062003-0000-0000-C000-000000000046}/81040040";
    private const string NotesProperty = "urn:schemas:httpmail:textdescription";

    protected TasksFolderBase(FolderWrapper root, string folderName) : base(root, folderName, OlDefaultFolders.olFolderTasks) {
      // On Outlook 2007 the custom folder icon is not set; the early return only skips the icon
      // work.
      if (OlApplicationWrapper.Instance.IsOutlook2007()) {
        return;
      }

      // Icon work is queued on the application dispatcher, so the constructor returns before the
      // icon is set, and any failure can only be logged because no caller is waiting for it.
      ExecuteExtensions.DoInBackgroundApplicationDispatcher(Logger, () => {
        try {
          var bitmap = GetFolderIconBitmap();
          // A null bitmap leaves the folder with Outlook's standard icon.
          if (bitmap != null) {
            var picture = bitmap.ToPicture();
            OlApplicationWrapper.Instance.SetCustomIcon(this, picture);
          }
        }
        catch (Exception exc) {
          Logger.Error(exc, "An error while setting custom icon for folder '{0}'", folderName);
        }
      });
    }

    /// <summary>
    /// Ep products open on the detailed view and all others on the simple view; derived folders can
    /// override the choice.
    /// </summary>
    protected virtual string DefaultFolderView {
      get {
        return ProductInfo.Current.IsEp
          ? ProductInfo.Current.ViewNameDetailed
          : ProductInfo.Current.ViewNameSimple;
      }
    }


    protected override void OnFolderCreated() {
      // Views are built first, so they already exist by the time the base handler runs.
      OnSetupFolderViews(Name);

      base.OnFolderCreated();
    }

    protected virtual void OnSetupFolderViews(string folderName) {
      // Both views are built and then the default one is applied; SetupView applies each view it
      // creates, so without the final step the simple view, built last, would stay active.
      DoFolder(folder => {
                 SetupViews(folder, folderName);
                 SetDefaultViewAsActive(folder, DefaultFolderView);
               }
             , false);
    }

    public override OlItemType DefaultItemType { get { return OlItemType.olTaskItem; } }

    /// <summary>
    /// Rebuilds this folder's views the same way folder creation does, then resets child folders
    /// through ResetChildsViews. Whether existing views are really replaced depends on SetupView's
    /// reset settings.
    /// </summary>
    public void ResetViews() {
      DoFolder(folder => {
                 SetupViews(folder, Name);
                 SetDefaultViewAsActive(folder, DefaultFolderView);
               }
             , false);

      ResetChildsViews(this);
    }

    public void ClearViews() {
      try {
        // Each deletion goes through DeleteView, which tolerates a missing view, so clearing a
        // folder that has neither view does no harm.
        DoFolder(folder => {
                   DeleteView(folder, ProductInfo.Current.ViewNameDetailed);
                   DeleteView(folder, ProductInfo.Current.ViewNameSimple);
                 }
               , false);

        var childs = OlApplicationWrapper.Instance.GetChildFolders(this);

        // Only children that are TasksFolderBase wrappers are cleared, and each one clears its own
        // children in turn.
        foreach (var child in childs) {
          (child as TasksFolderBase)?.ClearViews();
        }
      }
      catch (COMException exc) {
        // A COMException from this folder's deletion or the child lookup skips the children; a
        // child's own failures are caught inside its ClearViews call.
        Logger.Debug(exc, "ClearViews()");
      }
    }

    /// <summary>
    /// Every child is wrapped as a TaskInProjectsFolder, whatever kind of folder it is, and has its
    /// views reset. The try covers the whole loop, so a COMException from one child stops the
    /// remaining siblings and is only logged as a warning.
    /// </summary>
    private static void ResetChildsViews(FolderWrapper folder) {
      try {
        var childs = OlApplicationWrapper.Instance.GetChildFolders(folder);
        foreach (var child in childs) {
          var childProjectFolder = new TaskInProjectsFolder(folder, child.Name);
          childProjectFolder?.ResetViews();
        }
      }
      catch (COMException exc) {
        Logger.Warn(exc, "ResetChildsViews()");
      }
    }

    /// <summary>
    /// Applying a view makes it the folder's current view; a missing view is logged rather than
    /// raised.
    /// </summary>
    protected static void SetDefaultViewAsActive(MAPIFolder folder, string viewName) {
      var myWorkView = folder.Views[viewName];
      if (myWorkView != null) {
        myWorkView.Apply();
      }
      else {
        Logger.Warn("View " + viewName + " not found in folder " + folder.Name + ".");
      }
    }

    private void SetupViews(MAPIFolder folder, string folderName) {
      var productInfo = ProductInfo.Current;

      // A folder whose parent is the queries folder counts as an all-projects folder whatever its
      // own name is.
      var isProjectsFolder = Parent.Name == FolderNames.QueriesFolderName;
      bool isAllProjectsFlder = folderName == FolderNames.ProjectFolderName || isProjectsFolder;

      var isMyWorkProjectFolder = folderName == FolderNames.MyWorkFolderName ||
                                  folderName == FolderNames.MyWatchedFolderName;

      // Any folder that is neither all-projects nor my-work counts as a single project's folder. A
      // folder under the queries folder with a my-work name is both all-projects and my-work, and
      // the detailed view applies both flags.
      bool isIndividualProjectFolder = !isAllProjectsFlder && !isMyWorkProjectFolder;

      // Both views are built inside one timed block; only the detailed view depends on the folder
      // kind, the simple view has the same columns everywhere.
      ExecuteExtensions.DoWithTiming(Logger, () => {
        SetupView(ProductInfo.Current.ViewNameDetailed, folder,
                  (viewFields, tableView) => {
                    SetupDetailedView(folder, viewFields, isMyWorkProjectFolder, tableView, productInfo, isIndividualProjectFolder, isAllProjectsFlder);
                    return;
                  });

        SetupView(ProductInfo.Current.ViewNameSimple, folder, (viewFields, tableView) => {
                                                              SetupSimpleView(folder, viewFields, tableView, productInfo);
                                                            });
      });
    }

    /// <summary>
    /// Columns are added in display order, since each Add, and each InsertColumn without a
    /// position, appends to the end.
    /// </summary>
    private static void SetupSimpleView(MAPIFolder folder, ViewFields viewFields, TableView tableView,
                                        ProductInfo info) {
      try {
        viewFields.Add(PriorityProperty);

        // Redmine and Ep show a numeric ID with no number formatting and no explicit width, so
        // InsertColumn gives it width 3 when its encoded name ends in "id"; other products show
        // the text task key instead.
        if (info.IsRedmine || info.IsEp)
          InsertColumn(folder, tableView, info.PropertyIDName, OlUserPropertyType.olInteger, null,
                       doNotFormatIntegerType: true);
        else
          InsertColumn(folder, tableView, info.PropertyTaskKey, OlUserPropertyType.olText, 5);
        InsertColumn(folder, tableView, info.PropertyTaskTypeName, OlUserPropertyType.olText, 5);
        viewFields.Add(SubjectProperty).ColumnFormat.Width = 9;
        InsertColumn(folder, tableView, info.PropertyTaskStatusName, OlUserPropertyType.olText, 3);
        viewFields.Add(StartDateProperty).ColumnFormat.Width = 5;

        InsertColumn(folder, tableView, info.PropertyNullableDueDateName, OlUserPropertyType.olDateTime, 5,
                     shortDate: true);

        // Jira gets no percent-complete column.
        if (!info.IsJira)
          viewFields.Add(PercentCompleteProperty).ColumnFormat.Width = 3;

        InsertColumn(folder, tableView, info.PropertyTaskAssignee, OlUserPropertyType.olText, 5);

        if (info.IsEp)
          InsertColumn(folder, tableView, TaskAdapter.PropertyHoursLeft, OlUserPropertyType.olNumber, 3);

        viewFields.Add(FlagStatusProperty);

        // Sorted by priority and grouped by the completion flag, so finished tasks form their own
        // group.
        SetSortAndGroupFields(tableView, PriorityProperty, CompleteProperty);
      }
      catch (Exception exc) {
        // Any failure stops adding columns, leaving later columns, the sort and the grouping out,
        // but SetupView still saves what was added.
        Logger.Error(exc, "An error while setting up view " + tableView.Name + " on folder " + folder.Name);
      }
    }


    /// <summary>
    /// Column order depends on the folder kind: an individual project folder shows assignee and
    /// priority name near the front and no project column; an all-projects folder puts the ID
    /// before the type and percent complete before the due date; a my-work folder puts status after
    /// the start date and adds the notes column.
    /// </summary>
    private static void SetupDetailedView(MAPIFolder folder, ViewFields viewFields, bool isMyWorkProjectFolder,
                                          TableView tableView, ProductInfo info, bool isIndividualProjectFolder,
                                          bool isAllProjectsFlder) {
      try {
        viewFields.Add(PriorityProperty).ColumnFormat.Width = 3;

        // Only all-projects folders get the project ID, or the task key for other products, at the
        // front.
        if (!isMyWorkProjectFolder && !isIndividualProjectFolder) {
          if (info.IsEp || info.IsRedmine)
            InsertColumn(folder, tableView, TaskAdapter.PropertyProjectId, OlUserPropertyType.olInteger, 2,
                         doNotFormatIntegerType: true);
          else
            InsertColumn(folder, tableView, info.PropertyTaskKey, OlUserPropertyType.olText, 5);
        }

        if (!isIndividualProjectFolder)
          InsertColumn(folder, tableView, TaskAdapter.PropertyProject, OlUserPropertyType.olText);

        if (info.IsEp && isMyWorkProjectFolder)
          InsertColumn(folder, tableView, info.PropertyTaskAssignee, OlUserPropertyType.olText);

        if (info.IsEp && !isIndividualProjectFolder) {
          InsertColumn(folder, tableView, TaskAdapter.PropertyParentId, OlUserPropertyType.olText);
          InsertColumn(folder, tableView, TaskAdapter.PropertyParent, OlUserPropertyType.olText);
        }

        if (info.IsEp && isIndividualProjectFolder) {
          InsertColumn(folder, tableView, TaskAdapter.PropertyChildsEstimatedHours, OlUserPropertyType.olNumber, 2);
        }

        if (isIndividualProjectFolder) {
          InsertColumn(folder, tableView, info.PropertyTaskAssignee, OlUserPropertyType.olText);
          InsertColumn(folder, tableView, info.PropertyTaskPriorityName, OlUserPropertyType.olText, 3);
        }

        // Jira all-projects folders get no ID column at all: this one excludes Jira and the later
        // one requires a folder that is not all-projects.
        if (isAllProjectsFlder && !info.IsJira) InsertColumn(folder, tableView, info.PropertyIDName, OlUserPropertyType.olInteger, 3, doNotFormatIntegerType: true);

        InsertColumn(folder, tableView, info.PropertyTaskTypeName, OlUserPropertyType.olText, 3);

        // Individual project folders already got the priority name above, so it is added here only
        // for the other kinds.
        if (!isIndividualProjectFolder) InsertColumn(folder, tableView, info.PropertyTaskPriorityName, OlUserPropertyType.olText, 3);

        if (info.IsEp && isAllProjectsFlder)
          InsertColumn(folder, tableView, TaskAdapter.PropertyChildsEstimatedHours, OlUserPropertyType.olNumber, 2);

        // Folders other than all-projects show the ID after the type instead of before it.
        if (!isAllProjectsFlder)
          InsertColumn(folder, tableView, info.PropertyIDName, OlUserPropertyType.olInteger, 3, doNotFormatIntegerType: true);

        viewFields.Add(AttachmentProperty);
        viewFields.Add(SubjectProperty).ColumnFormat.Width = 9;

        // Status comes before the start date except in my-work folders, where the step after the
        // start date adds it.
        if (!isMyWorkProjectFolder)
          InsertColumn(folder, tableView, info.PropertyTaskStatusName, OlUserPropertyType.olText, 5);

        viewFields.Add(StartDateProperty).ColumnFormat.Width = 5;

        if (isMyWorkProjectFolder)
          InsertColumn(folder, tableView, info.PropertyTaskStatusName, OlUserPropertyType.olText, 5);

        // Percent complete sits before the due date in all-projects folders and after it
        // elsewhere; Jira never gets it.
        if (isAllProjectsFlder && !info.IsJira)
          viewFields.Add(PercentCompleteProperty).ColumnFormat.Width = 2;

        InsertColumn(folder, tableView, info.PropertyNullableDueDateName, OlUserPropertyType.olDateTime, 5,
                     shortDate: true);

        if (!isAllProjectsFlder && !info.IsJira)
          viewFields.Add(PercentCompleteProperty).ColumnFormat.Width = 2;

        // For Ep, the assignee column appears here only in all-projects folders. The other Ep
        // folders, and individual project folders of any product, add it earlier in the view.
        if (!isIndividualProjectFolder && (!info.IsEp || isAllProjectsFlder))
          InsertColumn(folder, tableView, info.PropertyTaskAssignee, OlUserPropertyType.olText);

        if (info.IsRedmine && isAllProjectsFlder)
          InsertColumn(folder, tableView, info.PropertyTaskVersion, OlUserPropertyType.olText, 5);

        if (!info.IsJira)
          InsertColumn(folder, tableView, TaskAdapter.PropertyEstimatedHours, OlUserPropertyType.olNumber, 2);

        if (info.IsEp) {
          InsertColumn(folder, tableView, TaskAdapter.PropertyActualHours, OlUserPropertyType.olNumber, 2);
          InsertColumn(folder, tableView, TaskAdapter.PropertyHoursLeft, OlUserPropertyType.olNumber, 2);

          // Both yes/no columns are set to show Yes/No text once inserted; the null checks skip
          // formatting when no column came back.
          var taskBilled = InsertColumn(folder, tableView, info.PropertyTaskBilled,
                                        OlUserPropertyType.olYesNo, 3);
          var milestone = InsertColumn(folder, tableView, info.PropertyMilestone,
                                       OlUserPropertyType.olYesNo, 3);
          if (taskBilled != null)
            taskBilled.ColumnFormat.FieldFormat = (int) OlFormatYesNo.olFormatYesNoYesNo;

          if (milestone != null)
            milestone.ColumnFormat.FieldFormat = (int) OlFormatYesNo.olFormatYesNoYesNo;
        }

        if (isMyWorkProjectFolder)
          viewFields.Add(NotesProperty);

        viewFields.Add(FlagStatusProperty);

        SetSortAndGroupFields(tableView, PriorityProperty, CompleteProperty);
      }
      catch (Exception exc) {
        Logger.Error(exc, "An error while setting up view " + tableView.Name + " on folder " + folder.Name);
      }
    }

    /// <summary>
    /// A missing view gives null and nothing is deleted; other failures go to the non-critical
    /// handler instead of stopping ClearViews.
    /// </summary>
    private void DeleteView(MAPIFolder folder, string viewName) {
      ExecuteExtensions.DoAndHandleAsNonCriticalException(Logger, () => folder.Views[viewName]?.Delete(), "DeleteView", false);
    }

    /// <summary>
    /// These attributes let the catch below receive corrupted-state exceptions such as access
    /// violations on .NET Framework, which a plain catch would not see.
    /// </summary>
    [HandleProcessCorruptedStateExceptions, System.Security.SecurityCritical]
    private static void SetSortAndGroupFields(TableView tableView, string propertySort, string completeProperty) {
      try {
        // Application.Version is parsed as a dotted version whose fourth part is the Revision. For
        // "16.0.4266.1001" the Revision is 1001, below the threshold, so sorting and grouping go
        // ahead; a three-part string gives Revision -1 and also proceeds.
        var version = new Version(tableView.Application.Version);
        if (version.Revision >= 7466) {
          Logger.Warn(string.Format("View SetSortAndGroupFields() disabled: detected office version that crashed on SortFields. Version {0}", version));
          return;
        }
        // Existing keys are cleared first, so the view ends with exactly one sort key and one
        // group key.
        tableView.SortFields.RemoveAll();
        tableView.SortFields.Add(propertySort);
        tableView.GroupByFields.RemoveAll();
        tableView.GroupByFields.Add(completeProperty);
      }
      catch (Exception exc) {
        Logger.Warn(exc, string.Format("An exception occurred while SetSortAndGroupFields on folder '{0}'", tableView.Name));
      }
    }

    /// <summary>
    /// Builds the named table view unless a usable one exists; makeAction adds the columns between
    /// creation and saving.
    /// </summary>
    private static void SetupView(string viewName, MAPIFolder folder,
                                  Action<ViewFields, TableView> makeAction) {
      try {
        Logger.Trace("Setting up view '" + viewName + "' on folder '" + folder.Name + "'.");

        var view = folder.Views[viewName];

        // An existing view is deleted only when one of the two reset settings is on; otherwise it
        // is kept and checked below.
        if (view != null) {
          var addinSettings = IoC.Get<ISettingsProvider>(null)
                                 .LoadSettings<AddinSettings>("SetupView");

          if (addinSettings.ResetFolderViews || addinSettings.ResetFolderViews2) {
            view.Delete();
            Logger.Trace("View '" + viewName + "' cleared.");
          }
        }

        // A view from CreateTableView holds only the icon column until columns are added, so more
        // than one field means it was already set up and is reused untouched. A view that is not a
        // TableView gives null here and is rebuilt.
        var newView = folder.Views[viewName] as TableView;
        if (newView != null && newView.ViewFields.Count > 1) {
          Logger.Debug("Use already existed view '" + viewName + "' for folder '" + folder.Name + "'");
          return;
        }

        ViewFields viewFields;
        var tableView = CreateTableView(viewName, folder, out viewFields, true);
        makeAction.Invoke(viewFields, tableView);

        // The filter is cleared before saving, and applying makes this the current view, which is
        // why callers reapply the default afterwards.
        tableView.Filter = string.Empty;
        tableView.Save();
        tableView.Apply();

        // Looking the view up after saving confirms it persisted; a missing view is only logged.
        if (folder.Views[viewName] == null) {
          Logger.Warn("View '" + viewName + "' saved but not found!. Folder: '" + folder.Name + "'.");
        }
      }
      catch (Exception exc) {
        // Any failure, including one inside makeAction, is logged as a warning, so view setup
        // never throws to its caller.
        Logger.Warn(exc, string.Format("An exception occurred while setting up View on folder '{0}'", folder.Name));
      }
    }

    /// <summary>
    /// With saveForAllFolders true the view is saved for all folders of this type; with false it
    /// stays on this folder for everyone. Only true is passed here.
    /// </summary>
    private static TableView CreateTableView(string viewName, MAPIFolder folder, out ViewFields viewFields, bool saveForAllFolders) {
      var tableView = folder.Views.Add(viewName, OlViewType.olTableView, saveForAllFolders ? OlViewSaveOption.olViewSaveOptionAllFoldersOfType : OlViewSaveOption.olViewSaveOptionThisFolderEveryone) as TableView;

      tableView.ShowNewItemRow = false;
      tableView.ShowReadingPane = false;
      tableView.Save();

      viewFields = tableView.ViewFields;
      // Count is read once, so the loop runs once per original default column.
      var count = viewFields.Count;

      // Removing index 1 each pass deletes the default columns from the front. On the last pass
      // the icon column is added before the final default column goes, so the collection is never
      // empty. Example: with 3 default columns, passes one and two leave one, and pass three adds
      // the icon and removes that column, leaving only the icon. With no default columns no icon
      // is added.
      for (var i = 0; i < count; i++) {
        if (i == count - 1)
          viewFields.Add(IconProperty);
        viewFields.Remove(1);
      }

      return tableView;
    }


    /// <summary>
    /// Adds a user-defined property column to a table view, registering the property on the folder
    /// first if needed, and returns the column for further formatting.
    /// </summary>
    public static ViewField InsertColumn(MAPIFolder folder, TableView tableView, string name,
                                         OlUserPropertyType type, int? width = null, object after = null,
                                         bool doNotFormatIntegerType = false, bool shortDate = false) {
      // The encoded name is used for the folder property lookup, the column and the width rule
      // below alike.
      var encodeName = name.EncodePropertyName();
      // Outlook-internal properties are not registered; other types are added once per folder, and
      // a name already present keeps its existing type and format.
      if (type != OlUserPropertyType.olOutlookInternal && folder.UserDefinedProperties.Find(encodeName) == null) {
        var format = type.GetOlFormat(doNotFormatIntegerType, shortDate);
        folder.UserDefinedProperties.Add(encodeName, type, format);
      }

      ViewField column = null;
      try {
        // Without a position the column is appended, which is what the view builders rely on for
        // their column order.
        if (after == null) {
          column = tableView.ViewFields.Add(encodeName);

        }
        else {
          column = tableView.ViewFields.Insert(encodeName, after);
        }
      }
      catch (COMException exc) {
        // The failure is logged with view and column names and rethrown, so the calling view
        // builder's catch stops the remaining columns.
        Logger.Trace($"Exception while adding column. View:{tableView.Name}, Column:{encodeName}", exc);
        throw;
      }
      // An explicit width wins; otherwise names ending in "id", in any case, get width 3 and all
      // others keep Outlook's default width.
      if (width.HasValue) {
        column.ColumnFormat.Width = width.Value;
      }
      else if (encodeName.EndsWith("id", StringComparison.InvariantCultureIgnoreCase)) {
        column.ColumnFormat.Width = 3;
      }

      return column;
    }
  }
}
