/*
 * Removes Outlook project folders and task items whose projects are no longer in the connection's
 * cache of visible projects, and brings stored project and parent names up to date on the tasks
 * that remain. Sync loads the cached project and activity name lists first, then hands the local
 * CheckFolders function to the logger's DoInApplicationDispatcherAsync with the label "Sync".
 * CheckFolders deletes orphaned folders, then processes the Projects folder's tasks, then the
 * MyWatched folder's tasks. It finishes by releasing COM objects and marking the Projects folder
 * unmovable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Evtalix.Framework;
using Evtalix.Framework.Ui;
using Evtalix.Model;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Extensions;
using Evtalix.Office.Outlook.Properties;
using Evtalix.Office.Outlook.Ui;
using Evtalix.Services;
using NLog;
using OlTaskItem = Microsoft.Office.Interop.Outlook.TaskItem;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Office.Outlook.Sync
{
    /// <summary>
    /// Quick-sync service that prunes and renames Outlook project content against the server-side
    /// project cache.
    /// </summary>
    public class ProjectDeletedSyncService : QuickSyncServiceBase
    {
        private readonly Func<Task<IConnection>> _conFunc;
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public ProjectDeletedSyncService(Func<Task<IConnection>> _conFunc)
        {
            this._conFunc = _conFunc;
        }


        public override string Name => OlResx.SyncService_Progress_DeletedItems;
        /// <summary>
        /// Runs with Sometime frequency instead of on every quick sync.
        /// </summary>
        public override SyncFrequency Frequency => SyncFrequency.Sometime;

        /// <summary>
        /// Tied to the task sync setting, so it stays idle when task sync is off.
        /// </summary>
        public override bool IsEnabled => AddinSettings.IsSyncTasks;

        public override async Task Sync(CancellationToken ts)
        {
            _logger.Info("Checking for deleted projects...");

            var con = await _conFunc();
            var sd = con.Sync;
            // Both cache lists are read once, before CheckFolders runs; every comparison below
            // uses these snapshots.
            var myprojects = await con.Cache.VisibleProjectsNames.All();
            var mytasks = await con.Cache.ActivityNames.All();


            await _logger.DoInApplicationDispatcherAsync(CheckFolders, "Sync");

            async Task CheckFolders()
            {
                var root_folders = _outlookConnection.Store.RootFolder;
                // EntryID, Name and StoreID are copied into a list, so the delete loop walks a
                // fixed list of values while folders are being removed.
                var projectFolders = root_folders.Projects.GetChilds()
                    ?.Select(p => new { p.EntryID, p.Name, p.StoreID }).ToList();
                var watchedItems = root_folders.MyWatched != null
                    ? _outlookConnection.Application.GetFolderItems<OlTaskItem>(root_folders.MyWatched)
                        .Select(x => new TaskAdapter(x, false)).ToList()
                    : null;
                var tasks = root_folders.Projects != null
                    ? _outlookConnection.Application.GetFolderItems<OlTaskItem>(root_folders.Projects)
                        .Select(x => new TaskAdapter(x, false)).ToList()
                    : null;

                if (projectFolders != null)
                {
                    ts.ThrowIfCancellationRequested();
                    // A folder is kept when any cached project has the same name ignoring case;
                    // for example, a folder "alpha" survives if the cache holds "Alpha".
                    foreach (var projectFolder in projectFolders.Where(
                                         projectFolder =>
                                             !myprojects.Any(ti => string.Compare(ti.Name, projectFolder.Name, true) == 0)
                                     ))
                    {
                        // Only the first four characters of the folder name go into the log.
                        _logger.Info($"Deleting project folder {projectFolder.Name?.Truncate(4)}...");
                        // A failed delete is logged and the loop moves on to the next folder.
                        try
                        {
                            _outlookConnection.Application.DeleteFolder(projectFolder.EntryID, projectFolder.StoreID);
                        }
                        catch (Exception e)
                        {
                            _logger.Error(e, "An error while delete folder");
                        }

                        ts.ThrowIfCancellationRequested();
                    }

                    // These task passes sit inside the projectFolders check, so they run only when
                    // the Projects folder returned a child list.
                    if (tasks != null)
                    {
                        foreach (var task in tasks)
                        {
                            // Project ids are converted with ToId before comparing; a task whose
                            // project is absent from the cache is deleted and skipped.
                            var project = (myprojects).FirstOrDefault(x => x.Id.ToId() == task.ProjectId);
                            if (project is null)
                            {
                                await _outlookConnection.Tasks.Delete(task.TaskId);
                                continue;
                            }

                            // The flag collects all changes so that the item is written at most
                            // once, even when both project and parent names differ.
                            var doupset = false;
                            var parentid = task.ParentId;
                            var parentname = task.ParentName;
                            var projectname = task.ProjectName;
                            var parenttask = task.ParentId.HasValue
                                ? mytasks.FirstOrDefault(x => x.Id.ToId() == task.ParentId.GetValueOrDefault())
                                : null;

                            if (projectname != project.Name)
                            {
                                projectname = project.Name;
                                doupset = true;
                            }

                            // A parent id that no longer exists in the activity cache is cleared;
                            // for example, ParentId 7 with no activity 7 becomes ParentId 0 and an
                            // empty ParentName. A parent that still exists only has its name
                            // refreshed.
                            if (task.ParentId.HasValue)
                            {
                                if (parenttask is null)
                                {
                                    parentid = 0;
                                    parentname = string.Empty;
                                    doupset = true;
                                }
                                else if (task.ParentName != parenttask.Name)
                                {
                                    parentname = parenttask.Name;
                                    doupset = true;
                                }
                            }

                            // Every item returned by Tasks.Get for this TaskId gets the new
                            // values, each saved inside a scope taken from
                            // Suppressor.Global.SuppressFor for the task's Id.
                            if (doupset)
                                foreach (var t in _outlookConnection.Tasks.Get(task.TaskId))
                                    using (Suppressor.Global.SuppressFor(task.Id))
                                    {
                                        t.ProjectName = projectname;
                                        t.ParentId = parentid;
                                        t.ParentName = parentname;
                                        t.Save();
                                    }
                        }
                    }

                    // Watched items only get the project check: they are deleted or renamed, and
                    // their parent fields are never touched. Each item's failure is logged without
                    // stopping the loop.
                    if (watchedItems != null)
                    {
                        foreach (var task in watchedItems)
                        {
                            var project = (myprojects).FirstOrDefault(x => x.Id.ToId() == task.ProjectId);
                            try
                            {
                                if (project is null)
                                {
                                    await _outlookConnection.Tasks.Delete(task.TaskId);
                                }
                                else if (project.Name != task.ProjectName)
                                {
                                    task.ProjectName = project.Name;
                                    task.Save();
                                }
                            }
                            catch (Exception e)
                            {
                                _logger.Error(e, "An error while delete task or update name to new");
                            }
                        }
                    }
                }

                // These steps run even when no project folders were found.
                OutlookExtensions.ReleaseCOMObjects();
                _outlookConnection.Store.RootFolder.Projects.Unmovable();
                _logger.Info("Deleted projects sync completed.");
            }
        }
    }
}
