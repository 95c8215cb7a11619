using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evtalix.Model;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Folders;
using Evtalix.Office.Outlook.Repositories;
using Evtalix.Services;

namespace Evtalix.Office.Outlook.Sync
{
	/// <summary>
	/// Imports the server's calendar events as appointments of the add-in's calendar folder; an
	/// appointment whose event is no longer on the server is deleted.
	/// </summary>
	public class CalendarEventsSyncByAllService : SyncByAllServiceImpl<Event, ICalendarEventAdapter>
	{
		private readonly Func<Task<IConnection>> _conFunc;

		public CalendarEventsSyncByAllService(Func<Task<IConnection>> conFunc)
		{
			_conFunc = conFunc;
		}

		public override bool IsEnabled => AddinSettings.IsSyncCalendar;

		public override string Name => FolderNames.CalendarFolderName;

		public override int Order => 500;

		protected override IOutlookRepository<Event, ICalendarEventAdapter> FullRepository => _outlookConnection.Calendar;

		protected override async Task<IList<Event>> All()
		{
			return await (await _conFunc()).Sync.GetCalendar();
		}
	}
}
