/*
 * Keeps a TaskAdapter and an Activity copy in step in both directions. The constructor subscribes
 * to the adapter, copies its fields into a new Activity and starts observing that copy; Attach can
 * later swap in another Activity. Adapter changes to priority, status, dates, progress and name
 * are pushed onto the activity, while "Complete" and "Importance" are handed to
 * TaskItemInlineChangesObserver. Any activity change is written back to the adapter property of
 * the same name by reflection. Dispose detaches both handlers.
 */
using Evtalix.Framework.Extensions;
using Evtalix.Model;
using Evtalix.Services;
using System;
using System.ComponentModel;
using System.Reflection;
using static Evtalix.Office.Outlook.Suppressor;
using Autofac;
using Caliburn.Micro;
using NLog;
using Evtalix.Framework;

namespace Evtalix.Office.Outlook.Adapters
{
	public class ActivityChangesPropagator : IDisposable
	{
		/// <summary>
		/// Backing field for Activity; set it only through the property so that the change
		/// subscription moves with it.
		/// </summary>
		private Activity _activity;

		public ActivityChangesPropagator( TaskAdapter adapter )
		{
			Adapter = adapter;
			Adapter.PropertyChanged += Adapter_PropertyChanged;
			Activity = SubstiteAdapter(adapter);
		}

		/// <summary>
		/// Only the listed names are copied, so other adapter properties leave the activity as it
		/// is. Ids pass through ToStringId, as they do in CopyTaskFormAdapter.
		/// </summary>
		private void Adapter_PropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			var adapter = (TaskAdapter)sender;

			// Update the quick changes on the temp items
			// so that the in line display updates.
			if ( e.PropertyName == nameof(TaskAdapter.PriorityId) )
				_activity.PriorityId = adapter.PriorityId.ToStringId();
			else if ( e.PropertyName == nameof(TaskAdapter.TaskStatusId) )
				_activity.TaskStatusId = adapter.TaskStatusId.ToStringId();
			else if ( e.PropertyName == nameof(TaskAdapter.StartDate) )
				_activity.StartDate = adapter.StartDate;
			else if ( e.PropertyName == nameof(TaskAdapter.EndDate) )
				_activity.EndDate = adapter.EndDate;
			else if ( e.PropertyName == nameof(TaskAdapter.Progress) )
				_activity.Progress = adapter.Progress;
			else if ( e.PropertyName == nameof(TaskAdapter.Name) )
				_activity.Name = adapter.Name;
			// Update deep changes on the cache item.
			else if ( ( e.PropertyName == "Complete" )
				  ||  ( e.PropertyName == "Importance" ) )
				IoC.Get<Ui.TaskItemInlineChangesObserver>()
				   .ProcessPropertyChange(adapter, e.PropertyName);
		}

		public Activity Activity
		{
			get => _activity;
			// Moves the subscription from the old activity to the new one, so at most one activity
			// feeds the adapter; assigning null, as Dispose does, only unsubscribes.
			protected set
			{
				if ( _activity != null )
					_activity.PropertyChanged -= TaskOnPropertyChanged;

				_activity = value;

				if ( _activity != null )
					_activity.PropertyChanged += TaskOnPropertyChanged;
			}
		}

		public TaskAdapter Adapter { get; private set; }

		/// <summary>
		/// Builds a fresh Activity from the adapter's current values; later adapter changes reach
		/// it only through Adapter_PropertyChanged once it is attached.
		/// </summary>
		public static Activity CopyTaskFormAdapter( TaskAdapter taskAdapter ) =>
			new Activity
			{
				Id                   = taskAdapter.TaskId.ToStringId(),
				Name                 = taskAdapter.Name,
				Description          = taskAdapter.Description,
				Progress             = taskAdapter.Progress,
				ActualCompletionDate = taskAdapter.ActualCompletionDate,
				StartDate            = taskAdapter.StartDate,
				EndDate              = taskAdapter.EndDate,
				EstimatedHours       = taskAdapter.EstimatedHours,
				Billed               = taskAdapter.TaskBilled,
				HoursLeft            = taskAdapter.HoursLeft,
				ProjectId            = taskAdapter.ProjectId.ToStringId(),
				ProjectName          = taskAdapter.ProjectName,
				TaskStatusId         = taskAdapter.TaskStatusId.ToStringId(),
				TaskStatusName       = taskAdapter.TaskStatusName,
				PriorityId           = taskAdapter.PriorityId.ToStringId(),
				PriorityName         = taskAdapter.PriorityName,
				TaskTypeId           = taskAdapter.TaskTypeId.ToStringId(),
				TaskTypeName         = taskAdapter.TaskTypeName,
				ParentId             = taskAdapter.ParentId.ToStringId(),
				ParentName           = taskAdapter.ParentName,
				CreatorName          = taskAdapter.CreatorName,
				LastModificationDate = taskAdapter.LastModificationDate,
				IsMilestone          = taskAdapter.IsMilestone,
				TaskKey              = taskAdapter.TaskKey,
			};

		public void Attach( Activity task )
		{
			_logger.Trace("Attached.");
			Activity = task;
		}

		/// <summary>
		/// Runs inside an InlineEdit suppression scope for the task id, with the adapter's
		/// IsNotifying flag off while the value is set.
		/// </summary>
		private void TaskOnPropertyChanged(
			object sender,
			PropertyChangedEventArgs propertyChangedEventArgs
		)
		{
			var propertiesName = propertyChangedEventArgs.PropertyName;
			var adapter        = Adapter;
			using ( InlineEdit.SuppressFor(adapter.TaskId) )
			{
				try
				{
					var activity = (Activity)sender;
					// Any failure from here on, such as a name Activity lacks or a null
					// Description reaching RemoveHtml, is caught below and only logged at Debug
					// level.
					var value    = activity.GetType().GetProperty(propertiesName).GetValue(activity);
					if ( propertiesName == nameof(Activity.Description) )
						value = ( (string)value ).RemoveHtml();

					var adapterPi = adapter.GetType().GetProperty(propertiesName);
					// Activity properties with no adapter counterpart are skipped; the finally
					// block still turns notifications back on.
					if ( adapterPi == null )
						return;
					
					// Type mismatch protections, fix as bugs become available.
					if ( ( adapterPi.PropertyType == typeof(int) )
					  && ( value.GetType() == typeof(string) ) )
					{
						// A string going into an int property is parsed: "12" sets 12, while "abc"
						// fails TryParse and sets 0.
						var i = 0;
						int.TryParse( (string)value, out i);
						adapter.IsNotifying = false;
						adapterPi.SetValue( adapter, i);
					}
					else
					{
						adapter.IsNotifying = false;
						adapterPi.SetValue( adapter, value);
					}
				}
				catch ( Exception ex )
				{
					_logger.Debug(ex, "Adapter.{0} -> Exception", propertiesName);
				}
				finally
				{
					// Runs on every path, including the early return above, so the adapter is
					// never left with notifications off.
					adapter.IsNotifying = true;
				}
			}
		}

		/// <summary>
		/// Copies the adapter into a new Activity, attaches it and returns it so the constructor
		/// can assign it.
		/// </summary>
		protected Activity SubstiteAdapter( TaskAdapter adapter )
		{
			var newObserved = CopyTaskFormAdapter(adapter);
			Attach(newObserved);
			return newObserved;
		}

		#region Dispose Helper

		// ReSharper disable once InconsistentNaming
		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// The activity handler is removed through the setter, then the adapter handler; afterwards
		/// Adapter is null and the instance should not be used again.
		/// </summary>
		public void Dispose()
		{
			Activity = null;
			Adapter.PropertyChanged -= Adapter_PropertyChanged;
			Adapter = null;
		}

		#endregion
	}
}
