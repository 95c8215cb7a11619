/*
 * Editable calendar event contract layered on the common entity adapter; start and end are
 * nullable, so an event may lack either time.
 */
using System;
using System.ComponentModel;
using Evtalix.Model.Adapters;

namespace Evtalix.Office.Outlook.Adapters
{
	public interface ICalendarEventAdapter : IEntityAdapter, INotifyPropertyChanged, IDisposable
	{
		string Name { get; set; }
		string Description { get; set; }
		DateTime? StartDate { get; set; }
		DateTime? EndDate { get; set; }
		string CreatorName { get; set; }
		int EventId { get; set; }
	}
}
