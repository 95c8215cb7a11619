/*
 * Presents an Outlook appointment as a calendar event: name, description, dates and creator map to
 * Subject, Body, Start, End and RequiredAttendees. The event id lives in an integer user property
 * on the item, reached through a UserPropertyWrapper. Id is an alias for EventId, which reads 0
 * when no id is stored. Dispose disposes the wrapper and releases the UserProperties COM object
 * before the base cleanup.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using Evtalix.Office.Outlook.Extensions;
using Microsoft.Office.Interop.Outlook;
using NLog;
using System;
using System.Linq.Expressions;

namespace Evtalix.Office.Outlook.Adapters
{
	[DebuggerDisplay( "Adapter.Event.{Name}" )]
	public class CalendarEventAdapter : EntityAdapterBase, ICalendarEventAdapter
	{
		public static readonly string PropertyID = Properties.OlResx.AddinConstants_EventId;

		private UserProperties _userProperties;
		private readonly UserPropertyWrapper<int?> _eventIdProperty;

		protected AppointmentItem AppointmentItem => (AppointmentItem)Item;

		public CalendarEventAdapter( AppointmentItem appointmentItem )
			: base(appointmentItem)
		{
			// Create eventIdProperty then bind that property's set event
			// to the base class notify of property change event for EventId
			_userProperties = AppointmentItem.UserProperties;
			// The wrapper reads and writes the id user property and calls the given callback,
			// which raises the change notification for EventId; DoNotFormatIntegerType is set
			// before the wrapper is first used.
			_eventIdProperty = new UserPropertyWrapper<int?>(
				this,
				_userProperties,
				PropertyID,
				() => NotifyOfPropertyChange( () => EventId ),
				OlUserPropertyType.olInteger,
				false
			) { DoNotFormatIntegerType = true };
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
			// Like EndDate, the value is passed through WrapTime, here with 9, 0.
			set { AppointmentItem.Start = value.ToOutlookDateTime().WrapTime( 9, 0 ); }
		}

		public DateTime? EndDate
		{
			get { return AppointmentItem.End.WrapOutlookDateTime(); }
			set
			{
				// Outlook makes enddate the next morning,
				// so we override that value and fix it to hour 10
				AppointmentItem.End = value.ToOutlookDateTime().WrapTime( 10, 0 );
			}
		}

		public string CreatorName
		{
			get { return AppointmentItem.RequiredAttendees; }
			set { AppointmentItem.RequiredAttendees = value; }
		}

		public int EventId
		{
			// A null value comes back as 0, so callers cannot tell a missing id from a stored 0.
			get { return _eventIdProperty.Value ?? 0; }
			set { _eventIdProperty.Value = value; }
		}

		public override int Id
		{
			get { return EventId; }
			set { EventId = value; }
		}

		public override string ToString()
		{
			return string.Format( "Event '{0}' ({1:d} - {2:d})", Name, StartDate, EndDate );
		}

		public override void Dispose()
		{
			_eventIdProperty.Dispose();
			// The collection is held for the adapter's lifetime and released only here, after the
			// wrapper that uses it is disposed.
			if (Marshal.IsComObject(_userProperties)) Marshal.ReleaseComObject( _userProperties );
			_userProperties = null;
			base.Dispose();
		}
	}
}
