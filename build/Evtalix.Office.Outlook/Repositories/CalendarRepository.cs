using System.Linq;
using System.Threading.Tasks;
using Evtalix.Model;
using Evtalix.Office.Outlook.Adapters;
using Evtalix.Office.Outlook.Folders;
using Evtalix.Services;
using NLog;
using Framework = Evtalix.Framework;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Office.Outlook.Repositories
{
    /// <summary>
    /// Mirrors events as appointments of the event message class; they share the calendar folder
    /// tree with task-calendar items.
    /// </summary>
    public class CalendarRepository : OutlookRepositoryBase<Event, ICalendarEventAdapter>, ICalendarRepository
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly Framework.Licensing.IProductInfo _info;

        /// <summary>
        ///     Creates a new instance of the <see cref="CalendarRepository" />.
        /// </summary>
        /// <param name="outlookConnection">The outlook connection.</param>
        /// <param name="info">The product info.</param>
        public CalendarRepository(OutlookConnection outlookConnection,
            Framework.Licensing.IProductInfo info)
            : base(outlookConnection)
        {
            _info = info;
            Logger.Trace($"Initialized.");
        }

        public override string MessageClass => _info.CalendarEventMessageClass;

        protected override ICalendarEventAdapter CreateAdapter(object item)
        {
            // Filters by message class because task-calendar appointments live in the same folders
            // and must not be taken for events.
            if (item is Microsoft.Office.Interop.Outlook.AppointmentItem oli && oli.MessageClass == MessageClass)
                return new CalendarEventAdapter(oli);
            return null;
        }

        /// <summary>
        ///     Creates the item.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns>The item.</returns>
        protected override Task<System.Collections.Generic.List<object>> CreateItems(Event entity)
        {
            var parent = _outlookConnection.Store.RootFolder.Calendar;
            var item = _outlookConnection.Store.CreateItem<Microsoft.Office.Interop.Outlook.AppointmentItem>(parent,
                _info.CalendarEventMessageClass);
            // Each event maps to one appointment in the root calendar folder.
            return Task.FromResult(new object[] { item }.ToList());
        }

        /// <summary>
        /// Searches the root calendar and its subfolders, so items moved into a subfolder are still
        /// found.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<IFolder> EnumerateFolders()
        {
            return _outlookConnection.Store.RootFolder.Calendar.TraverseFolder();
        }

        /// <summary>
        ///     Gets the name of the field that holds the id.
        /// </summary>
        /// <returns>The field name.</returns>
        protected override string GetFieldIdName()
        {
            return CalendarEventAdapter.PropertyID;
        }

        /// <summary>
        ///     Maps the event to the calendar item.
        /// </summary>
        /// <param name="entity">The event.</param>
        /// <param name="adapter">The calendar item to map to.</param>
        protected override void Map(Event entity, ICalendarEventAdapter adapter)
        {
            adapter.Name = entity.Name;
            // Copied unchanged, so unlike the task calendar no HTML is stripped here.
            adapter.Description = entity.Description;
            adapter.StartDate = entity.StartDate;
            adapter.EndDate = entity.EndDate;
            adapter.CreatorName = entity.CreatorName;
            adapter.EventId = entity.Id.ToId();
        }
    }
}
