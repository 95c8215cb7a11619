/*
 * Presents an Outlook post item as a task post. It keeps task id and name, project id and name,
 * creator name and post date in six custom user properties whose names come from InboxFolder. Each
 * property is read and written through its own UserPropertyWrapper, built once in the constructor
 * over the item's UserProperties collection. Id and Name are aliases for TaskId and TaskName.
 * Dispose releases the wrappers, then the collection, then the base adapter.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Evtalix.Office.Outlook.Folders;
using MSOutlook = Microsoft.Office.Interop.Outlook;
using NLog;

namespace Evtalix.Office.Outlook.Adapters
{
	/// <summary>
	/// The debugger shows the post by its Id, which is the task id.
	/// </summary>
	[DebuggerDisplay("Post#{" + nameof(Id) + "}")]
	public class PostAdapter : EntityAdapterBase
	{
		private static readonly Logger _logger = LogManager.GetLogger(nameof(PostAdapter));

		/// <summary>
		/// Kept so Dispose can release this COM collection after the wrappers built on it.
		/// </summary>
		private MSOutlook.UserProperties _userProperties;

		private readonly MSOutlook.PostItem _item;

		public MSOutlook.PostItem PostItem => _item;

		private readonly UserPropertyWrapper<int?> _taskIdProperty;
		private readonly UserPropertyWrapper<string> _taskNameProperty;
		private readonly UserPropertyWrapper<int?> _projectIdProperty;
		private readonly UserPropertyWrapper<string> _projectNameProperty;
		private readonly UserPropertyWrapper<string> _creatorNameProperty;
		private readonly UserPropertyWrapper<DateTime> _postDateProperty;


		public PostAdapter(MSOutlook.PostItem item) : base(item)
		{
			_item = item;

			_userProperties = item.UserProperties;

			// Ids are stored as olNumber with integer formatting switched off, unlike the
			// olInteger customer reference in CustomerAdapter.
			_taskIdProperty = new UserPropertyWrapper<int?>(_userProperties, InboxFolder.PropertyTaskID, MSOutlook.OlUserPropertyType.olNumber, true)
			{
				DoNotFormatIntegerType = true
			};
			_taskNameProperty = new UserPropertyWrapper<string>(_userProperties, InboxFolder.PropertyTaskName, MSOutlook.OlUserPropertyType.olText, true);
			_projectIdProperty = new UserPropertyWrapper<int?>(_userProperties, InboxFolder.PropertyProjectId, MSOutlook.OlUserPropertyType.olNumber, true)
			{
				DoNotFormatIntegerType = true
			};
			_projectNameProperty = new UserPropertyWrapper<string>(_userProperties, InboxFolder.PropertyProjectName, MSOutlook.OlUserPropertyType.olText, true);

			_creatorNameProperty = new UserPropertyWrapper<string>(_userProperties, InboxFolder.PropertyCreator, MSOutlook.OlUserPropertyType.olText, true);
			_postDateProperty = new UserPropertyWrapper<DateTime>(_userProperties, InboxFolder.PropertyPostDate, MSOutlook.OlUserPropertyType.olDateTime, true);
		}

		#region Implementation of IEntityAdapter

		/// <summary>
		/// Id maps straight to TaskId, so a post whose task id property is unset reports Id 0.
		/// </summary>
		public override int Id
		{
			get { return TaskId; }
			set
			{
				TaskId = value;
			}
		}

		public string TaskName
		{
			get { return _taskNameProperty.Value; }
			set
			{
				_taskNameProperty.Value = value;
			}
		}

		public override string Name
		{
			get { return TaskName; }
			set { TaskName = value; }
		}

		#endregion

		#region

		public int TaskId
		{
			get
			{
				// A null value becomes 0 here, whereas ProjectId returns its null as is.
				return _taskIdProperty.Value.GetValueOrDefault();
			}
			set
			{
				_taskIdProperty.Value = value;
			}
		}

		public int? ProjectId
		{
			get
			{
				return _projectIdProperty.Value;
			}
			set
			{
				_projectIdProperty.Value = value;
			}
		}

		public string ProjectName
		{
			get { return _projectNameProperty.Value; }
			set { _projectNameProperty.Value = value; }
		}

		public string CreatorName
		{
			get { return _creatorNameProperty.Value; }
			set { _creatorNameProperty.Value = value; }
		}

		public DateTime PostDate
		{
			get { return _postDateProperty.Value; }
			set { _postDateProperty.Value = value; }
		}

		#endregion


		#region Overrides of EntityAdapterBase

		/// <summary>
		/// Wrappers are disposed before the shared UserProperties collection is released, so none
		/// is left holding a released object; base.Dispose runs last.
		/// </summary>
		public override void Dispose()
		{
			_taskIdProperty.Dispose();
			_taskNameProperty.Dispose();
			_projectIdProperty.Dispose();
			_projectNameProperty.Dispose();
			_creatorNameProperty.Dispose();
			_postDateProperty.Dispose();

			// ReleaseComObject is called only on a real COM object, and the field is cleared so
			// this adapter cannot reuse the released reference.
			if (Marshal.IsComObject(_userProperties)) Marshal.ReleaseComObject(_userProperties);
			_userProperties = null;

			base.Dispose();
		}

		#endregion

	}
}
