/*
 * Fetches CRM cases through the REST client, either the full list or one case by id, and converts
 * each API case into the app's CrmCase model.
 */
using Evtalix.Model;
using Redmine.Net.Api;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using NLog;
using Evtalix.Redmine.ClientModel;
using System.Linq;
using Evtalix.Services;
using Evtalix.Services.Redmine;

namespace Evtalix.Redmine.Services
{
    public class EasyCrmService
    {
        private readonly RedmineRestClient _client;
        private static readonly ILogger _logger = LogManager.GetLogger(nameof(EasyCrmService));


        public EasyCrmService(RedmineRestClient client, RedmineConnection connection)
        {
            _client = client;
        }

        public async Task<List<CrmCase>> GetAll()
        {
            var fromApi = await _client.GetAll<EasyCrmCaseList, EasyCrmCase>();

            return fromApi.Select(x => x.ConvertToModel()).ToList();
        }

        public async Task<CrmCase> Get(int id)
        {
            var fromapi = await _client.Get<EasyCrmCaseItem>(id);

            // A response without an item yields null rather than an exception.
            return fromapi.Item?.ConvertToModel();
        }
    }
}
