/*
 * Reads and writes issue checklists through the REST client. It translates between the app's
 * Checklist model and the API checklist type with two MapToModel overloads, chosen by argument
 * type. String ids in the model are converted with ToId on the way out and with ToStringId on the
 * way back. The API's Subject becomes the model's Name.
 */
using Evtalix.Model;
using Evtalix.Services;
using Evtalix.Services.Redmine;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Redmine.Services
{
    public class RedmineUpService
    {
        private readonly RedmineRestClient _client;
        private static readonly ILogger _logger = LogManager.GetLogger("RedmineUpService");

        public RedmineUpService(RedmineRestClient client, RedmineConnection connection)
        {
            _client = client;
        }

        /// <summary>
        /// Get Checklists by issue id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<IList<Checklist>> GetChecklist(string id)
        {
            // The id is the issue's id, converted with ToId. The result holds every checklist item
            // the server returns for that issue, in the order returned.
            var checklists = await _client.Get<RedmineUpApi.ChecklistList>(id.ToId());
            return checklists.List.Select(MapToModel).ToList();
        }

        /// <summary>
        /// Update an Checklist
        /// </summary>
        /// <param name="checklist"></param>
        /// <returns></returns>
        public async Task<Checklist> UpdateChecklist(Checklist checklist)
        {
            await _client.Update<RedmineUpApi.ChecklistItem>(checklist.Id.ToId(), new RedmineUpApi.ChecklistItem { Item = MapToModel(checklist) });
            // Returns the caller's object unchanged, so any value the server alters on update is
            // not reflected.
            return checklist;
        }

        /// <summary>
        /// Create new Checklist
        /// </summary>
        /// <param name="checklist"></param>
        /// <returns></returns>
        public async Task<Checklist> CreateChecklist(Checklist checklist)
        {
            // Created under the issue given by IssueId; the server's reply is mapped back, so the
            // caller receives the Id the server assigned.
            var result = await _client.CreateRelated<RedmineUpApi.ChecklistItemRelated>(checklist.IssueId, new RedmineUpApi.ChecklistItemRelated { Item = MapToModel(checklist) });
            return MapToModel(result.Item);
        }

        /// <summary>
        /// Remove a checklist from issue
        /// </summary>
        /// <param name="checklist"></param>
        public async Task DeleteChecklist(Checklist checklist)
        {
            // The delete call receives both the converted id and the checklist's API form.
            await _client.Delete(checklist.Id.ToId(), MapToModel(checklist));
        }

        private Checklist MapToModel(RedmineUpApi.Checklist checklist)
        {
            return new Checklist
            {
                Id = checklist.Id.ToStringId(),
                Name = checklist.Subject,
                IsDone = checklist.IsDone,
                IssueId = checklist.IssueId,
                Position = checklist.Position,
            };
        }

        private RedmineUpApi.Checklist MapToModel(Checklist checklist)
        {
            return new RedmineUpApi.Checklist()
            {
                Id = checklist.Id.ToId(),
                Subject = checklist.Name,
                IsDone = checklist.IsDone,
                IssueId = checklist.IssueId,
                Position = checklist.Position,
            };
        }
    }
}
