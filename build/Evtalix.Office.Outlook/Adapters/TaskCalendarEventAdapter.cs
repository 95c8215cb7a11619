/*
 * Presents an Outlook appointment that stands for a task: subject, body, dates, all-day flag,
 * optional attendees and meeting status map to the item. The task id lives in an integer user
 * property reached through a UserPropertyWrapper, and Id is an alias for TaskId, which reads 0
 * when no id is stored. Both date setters catch COMException and log a warning instead of
 * throwing, so callers never see a rejected date. Recipients are wrapped on first access and
 * cached until Dispose.
 */
using Evtalix.Model;
using Evtalix.Model.Adapters;
using Evtalix.Office.Outlook.Extensions;
using Autofac;
using Microsoft.Office.Interop.Outlook;
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using static Evtalix.Office.Outlook.Suppressor;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Office.Outlook.Adapters
{
	[DebuggerDisplay( "Adapter.TaskEvent.{Name}" )]
	public class TaskCalendarEventAdapter : EntityAdapterBase, ITaskCalendarEventAdapter, IEntityAdapter
	{
		// ReSharper disable once InconsistentNaming
		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

		public static readonly string PropertyID = Properties.OlResx.AddinConstants_TaskCalendarId;

		private UserProperties _userProperties;
		private IList<IRecipientAdapter> _recipients;
		private readonly UserPropertyWrapper<int?> _taskIdProperty;

		protected AppointmentItem AppointmentItem => (AppointmentItem)Item;

		public TaskCalendarEventAdapter( AppointmentItem appointmentItem )
			: base(appointmentItem)
		{
			// Create taskIdProperty then bind that property's set event
			// to the base class notify of property change event for TaskId
			_userProperties = AppointmentItem.UserProperties;
			// The callback raises the TaskId change notification whenever the wrapper sets a
			// value.
			_taskIdProperty = new UserPropertyWrapper<int?>(this, _userProperties, PropertyID, () => NotifyOfPropertyChange(() => TaskId), OlUserPropertyType.olInteger, true) { DoNotFormatIntegerType = true };
		}

		public override string Name
		{
			get { return AppointmentItem.Subject; }
			set { AppointmentItem.Subject = value; }
		}

		public string Description
		{
			get { return AppointmentItem.Body; }
			set { AppointmentItem.Body = value; }
		}

		public DateTime? StartDate
		{
			get { return AppointmentItem.Start.WrapOutlookDateTime(); }
			set
			{
				try
				{
					// Unlike CalendarEventAdapter, the start time is passed through as given, with
					// no WrapTime call.
					AppointmentItem.Start = value.ToOutlookDateTime();
				}
				catch ( COMException ec )
				{
					_logger.Warn( ec, "Error setting appoitment start date.");
				}
			}
		}

		public DateTime? EndDate
		{
			get { return AppointmentItem.End.WrapOutlookDateTime(); }
			set
			{
				try
				{
					// Outlook makes end date the next morning when times are not explicitly users set.
					AppointmentItem.End = value.ToOutlookDateTime().WrapTimeIfEmptyTimePart( 12, 0 );
				}
				catch ( COMException ec )
				{
					 // Outlook throws COM exception if start/end dates dont work with recurrence.
					_logger.Warn( ec, "Error setting appoitment end date.");
					// This second warning logs the recurrence state and the item's current start
					// and end, so the rejected combination shows up in the log.
					_logger.Warn(
						$"appoitment info: RecurrenceState: {AppointmentItem.RecurrenceState}, Start:{AppointmentItem.Start}, End:{AppointmentItem.End}"
					);
				}
			}
		}

		public bool AllDayEvent
		{
			get { return AppointmentItem.AllDayEvent; }
			set { AppointmentItem.AllDayEvent = value; }
		}

		public string Assignees
		{
			get { return AppointmentItem.OptionalAttendees; }
			set { AppointmentItem.OptionalAttendees = value; }
		}

		public bool IsMeeting
		{
			get { return AppointmentItem.MeetingStatus == OlMeetingStatus.olMeeting; }
			// false maps to olNonMeeting, and the getter treats any status other than olMeeting as
			// false.
			set { AppointmentItem.MeetingStatus = value ? OlMeetingStatus.olMeeting : OlMeetingStatus.olNonMeeting; }
		}

		public IList<IRecipientAdapter> Recipients
		{
			get
			{
				// Built once on first access; recipients added or removed in Outlook afterwards
				// are not picked up by this adapter.
				if ( _recipients == null )
				{
					_recipients = new List<IRecipientAdapter>();
					if ( AppointmentItem.Recipients != null )
					{
						// The loop runs from 1 to Count because Outlook collections start at 1;
						// with no recipients the result is an empty list, not null.
						for ( var i = 1; i <= AppointmentItem.Recipients.Count; i++ )
						{
							_recipients.Add( new RecipientAdapter( AppointmentItem.Recipients[i]));					
						}						
					}
				}
				return _recipients;
			}
		}

		public int TaskId
		{
			get { return _taskIdProperty.Value ?? 0; }
			set { _taskIdProperty.Value = value; }
		}

		public override int Id
		{
			get { return TaskId; }
			set { TaskId = value; }
		}

		public override string ToString()
		{
			return string.Format( "Event from task '{0}' ({1:d} - {2:d})", Name, StartDate, EndDate );
		}

		public override void Dispose()
		{
			_taskIdProperty.Dispose();
			if (Marshal.IsComObject(_userProperties)) Marshal.ReleaseComObject( _userProperties );
			_userProperties = null;
			// Clears the cached recipient wrappers together with the property resources before the
			// base cleanup.
			_recipients = null;
			base.Dispose();
		}
	}
}
