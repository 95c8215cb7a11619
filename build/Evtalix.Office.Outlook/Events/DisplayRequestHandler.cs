/*
 * Handles DisplayRequest messages by opening the matching window. New activities come from
 * CopyAndDisplayRequestHandler and are displayed, while edits look the task up through the Outlook
 * connection and warn when none is found. Project requests open a ProjectDetailsViewModel built by
 * ProjectDetailsViewModelFunc. After a project edit is submitted, a changed name also renames the
 * current Outlook folder and clears the related caches in the background.
 */
using Evtalix.EasyProjects.Ui.ViewModels.ProjectView;
using Evtalix.Framework.Ui.Events;
using Evtalix.Model;
using Evtalix.Model.Adapters;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Folders;
using Evtalix.Office.Outlook.Repositories;
using NLog;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Office.Outlook.Events
{
	public class DisplayRequestHandler : StartableUiEventBase<DisplayRequest>
	{
		private readonly OutlookConnection _outlookConnection;
		private readonly Func<Task<Services.IConnection>> _connection;
		private readonly CopyAndDisplayRequestHandler _copyAndDisplayRequestHandler;

		/// <summary>
		/// Must be assigned before any Project or ProjectEdit request arrives, since Handle calls
		/// it without a null check.
		/// </summary>
		public Func<ProjectDetailsViewModel> ProjectDetailsViewModelFunc { get; set; }

		public DisplayRequestHandler(
			OutlookConnection outlookConnection,
			Func<Task<Services.IConnection>> connection,
			CopyAndDisplayRequestHandler copyAndDisplayRequestHandler)
		{
			_outlookConnection = outlookConnection;
			_connection = connection;
			_copyAndDisplayRequestHandler = copyAndDisplayRequestHandler;
		}

		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

		public override void Handle(DisplayRequest message )
		{
			switch ( message.Type )
			{
				case DisplayRequest.RequestType.Activity:
					CreateNewTask(message.TaskType, message.CurrentFolder).Display();
					break;
				case DisplayRequest.RequestType.ActivityEdit:
					// Takes the first task adapter found for the id; when none is found, a warning
					// box names the id and nothing is displayed.
					var adapter = ( _outlookConnection.Tasks.Get(message.Id) )?.FirstOrDefault();
					if ( adapter == null )
					{
						MessageBox.Show(
							string.Format(
								Properties.OlResx.DisplayRequest_NotFoundById,
								message.Id
							),
							Properties.OlResx.DisplayRequest_NotFoundById_Title,
							MessageBoxButton.OK,
							MessageBoxImage.Warning
						);
					}
					// With no adapter this is a no-op, so the warning above is the only result.
					adapter?.Display();
					break;
				case DisplayRequest.RequestType.Project:
					var viewModel = ProjectDetailsViewModelFunc();
					viewModel.TemplateProject = new ProjectDetailsViewModel.ProjectTemplate()
					                            { ParentId = message.ParentId };
					WindowManager.ShowWindow(viewModel);
					break;
				case DisplayRequest.RequestType.ProjectEdit:
					var viewModel2 = ProjectDetailsViewModelFunc();
					viewModel2.ProjectId = message.Id;
					viewModel2.ModelSubmited += ( sender, args ) =>
					                            {
						                            // Without a folder in the request there is nothing
						                            // to rename.
						                            if ( message.CurrentFolder == null )
						                            {
							                            return;
						                            }
						                            // string.Equals compares ordinally and is
						                            // case-sensitive, so renaming "Alpha" to "alpha"
						                            // still counts as a change and runs the update.
						                            if ( string.Equals(viewModel2.Name, message.CurrentFolder.Name) == false )
						                            {
							                            // Runs off the UI thread in this order: the store
							                            // update, then clearing the traverse cache so folder
							                            // lookups see the new name, then invalidating both
							                            // project-name caches, which is skipped when Ui is
							                            // null.
							                            Task.Run(async () =>
							                                     {
								                                     var folder = new Folders.FolderWrapper(null, message.CurrentFolder);
								                                     folder.Name = viewModel2.Name;

								                                     _outlookConnection.Store.Update(folder);
								                                     _outlookConnection.Store.RootFolder.Projects.ClearTraverseFolderCache();

								                                     var uiDataManager = ( await _connection() ).Ui;
								                                     uiDataManager?.Cache.ProjectsNames.InvalidateCache();
								                                     uiDataManager?.Cache.VisibleProjectsNames.InvalidateCache();
							                                     }
							                            );
						                            }
					                            };
					WindowManager.ShowWindow(viewModel2);
					break;
				default:
					// Any request type not handled above throws.
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Delegates to CopyAndDisplayRequestHandler for a new observed task of the given type.
		/// </summary>
		public TaskAdapter CreateNewTask(
			int taskTypeId,
			FolderWrapper currentFolder
		) =>
			_copyAndDisplayRequestHandler.CreateNewObservedTask(taskTypeId);
	}
}
