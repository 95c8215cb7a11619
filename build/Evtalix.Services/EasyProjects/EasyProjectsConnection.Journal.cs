/*
 * Builds an activity's journal from the message board model the client returns: messages and
 * events are each turned into journal items, merged, and sorted newest first. Any failure is
 * logged and rethrown as an internal server error.
 */
using Evtalix.EasyProjects.Client;
using Evtalix.Model;
using Evtalix.Services.EasyProjects.Client.Model.MessageBoard;
using Evtalix.Services.Exceptions;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Evtalix.Services.EasyProjects
{
    public partial class EasyProjectsConnection : ConnectionBase, IConnection
    {
        private static readonly NLog.ILogger _logger = NLog.LogManager.GetLogger("EasyProjectsConnection");

        public async Task<IList<JournalItem>> GetActivityJournal(Activity activity)
        {
            try
            {
                var model = await Client.GetMessageBoardModel(activity.Id.ToId());
                // The counter is shared by both lazy queries below, so numbering happens only when
                // the final ToList enumerates them, events first. With 2 events and 3 messages,
                // the events get ids 1–2 and the messages 3–5.
                var i = 1;
                // Each attached file becomes an attachment change keyed by its attachment id. A
                // null file list gives an empty change list.
                var messages = model.Messages.Select(msg => new JournalItem
                {
                    Id = (i++).ToStringId(),
                    CreatedOn = msg.Date,
                    Note = msg.Text,
                    UserId = msg.UserId,
                    UserName = msg.UserName,
                    Changes = msg.Files?.Select(f => new JournalPropertyChange
                    {
                        Type = "attachment",
                        PropertyName = f.AttachmentID.ToStringId(),
                        Text = f.Name,
                        NewValue = f.Name
                    }).ToList() ?? new List<JournalPropertyChange>()
                });

                // Missing task or user ids on events fall back to 0.
                var events = model.Events.Select(ev => new JournalItem
                {
                    Id = (i++).ToStringId(),
                    CreatedOn = ev.Date,
                    Name = ev.Type,
                    Note = ev.Text,
                    TaskId = model.TaskId ?? 0,
                    ProjectId = activity.ProjectId.ToId(),
                    UserId = ev.UserId ?? 0,
                    UserName = ev.UserName,
                    Changes = ev.Changes?.Select(ch => new JournalPropertyChange
                    {
                        PropertyName = ch.Field,
                        Text = ch.Text
                    }).ToList() ?? new List<JournalPropertyChange>()
                });

                // Union also drops items that compare equal before the date sort.
                return events.Union(messages).OrderByDescending(x => x.CreatedOn).ToList();
            }
            catch (Exception ex)
            {
                var msg = $"An error requesting message model for task {activity.Id}. No events queried.";
                _logger.Error(ex, msg);
                // The caught exception is kept as the inner exception.
                throw new InternalServerErrorException(msg, ex);
            }
        }
    }
}
