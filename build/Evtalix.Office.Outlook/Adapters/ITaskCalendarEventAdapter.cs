/*
 * Task-based calendar event contract on the common entity adapter: nullable start and end,
 * assignees held as one string, and a get-only recipient list whose contents can still change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Evtalix.Model.Adapters;

namespace Evtalix.Office.Outlook.Adapters;

public interface ITaskCalendarEventAdapter : IEntityAdapter, INotifyPropertyChanged, IDisposable
{
	string Name { get; set; }
	string Description { get; set; }
	DateTime? StartDate { get; set; }
	DateTime? EndDate { get; set; }
	bool AllDayEvent { get; set; }
	string Assignees { get; set; }
	int TaskId { get; set; }
	IList<IRecipientAdapter> Recipients { get; }
	bool IsMeeting { get; set; }
}
