/*
 * Holds the JSON shapes of issue and CRM-case records read from an Easy Redmine server and turns
 * each into the application's own model. Newtonsoft fills IssueName and EasyCrmCase from lowercase
 * properties whose names equal the JSON keys, while the Item and List wrappers unwrap the envelope
 * keys "issue", "easy_crm_case" and "easy_crm_cases". ConvertToModel is the way out of both types:
 * it copies scalar fields and flattens each nested Ref into an id and a name, tolerating a missing
 * reference instead of throwing.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Evtalix.Model;
using Evtalix.Services;

namespace Evtalix.Redmine.ClientModel
{
    public class IssueNamesItem
    {
        [JsonProperty("issue")]
        public IssueName Item { get; set; }
    }

    [JsonObject("issue")]
    public class IssueName
    {
        public int id { get; set; }
        public string subject { get; set; }

        public Ref project { get; set; }
        public Ref author { get; set; }
        public Ref assigned_to { get; set; }
        public Ref status { get; set; }
        public Ref priority { get; set; }
        public Ref tracker { get; set; }

        /// <summary>
        /// Non-nullable, so an absent key leaves DateTime.MinValue here.
        /// </summary>
        public DateTime created_at { get; set; }
        public DateTime updated_at { get; set; }

        public TaskNames ConvertToModel()
        {
            // Null references are absorbed: if project is missing, project?.id.ToId() yields null
            // and ?? 0 gives ProjectId 0 while ProjectName stays null; priority, status and author
            // behave the same way.
            var model = new TaskNames
            {
                Id = id.ToStringId(),
                Name = subject,
                ProjectId = project?.id.ToId() ?? 0,
                ProjectName = project?.name,
                PriorityId = priority?.id.ToId() ?? 0,
                PriorityName = priority?.name,
                TaskStatusId = status?.id.ToId() ?? 0,
                CreatorId = author?.id.ToId() ?? 0,
            };

            return model;
        }
    }

    /// <summary>
    /// Необходимо для работы в мобильном приложении
    /// 
    /// Разворачивает весь список действующих crm-заявок
    /// </summary>
    public class EasyCrmCaseList : PagedList<EasyCrmCase>
    {
        /// <summary>
        /// The override only renames the page's list to easy_crm_cases; limit, offset and
        /// total_count come from PagedListBase.
        /// </summary>
        [JsonProperty("easy_crm_cases")]
        public override IList<EasyCrmCase> List { get; set; }
    }

    public class EasyCrmCaseItem
    {
        [JsonProperty("easy_crm_case")]
        public EasyCrmCase Item { get; set; }
    }

    [JsonObject("easy_crm_case")]
    public class EasyCrmCase
    {
        /// <summary>
        /// Kept as a string, so it passes into CrmCase.Id unchanged, unlike IssueName's int id.
        /// </summary>
        public string id { get; set; }
        public string name { get; set; }

        public Ref project { get; set; }
        public Ref author { get; set; }
        public Ref assigned_to { get; set; }
        public int easy_crm_case_status_id { get; set; }
        public string email { get; set; }
        public string telephone { get; set; }
        public decimal price { get; set; }
        public string currency { get; set; }
        public DateTime contract_date { get; set; }
        public DateTime next_action { get; set; }

        public DateTime created_at { get; set; }
        public DateTime updated_at { get; set; }

        public bool need_reaction { get; set; }
        public bool is_canceled { get; set; }
        public bool is_finished { get; set; }

        public CrmCase ConvertToModel()
        {
            // Each EntityRef is created even when its source Ref is absent, leaving Id and Name
            // null inside it rather than the reference itself.
            var model = new CrmCase
            {
                Id = id,
                Name = name,
                Project = new EntityRef<Evtalix.Model.Project> { Id = project?.id.ToStringId() ?? null, Name = project?.name },
                AssignedTo = new EntityRef<Evtalix.Model.User> { Id = assigned_to?.id.ToStringId() ?? null, Name = assigned_to?.name },
                Author = new EntityRef<Evtalix.Model.User> { Id = author?.id.ToStringId() ?? null, Name = author?.name },
                ContractDate = contract_date,
                NextActionDate = next_action,
                CreatedAt = created_at,
                UpdatedAt = updated_at,
                Email = email,
                Telephone = telephone,
                Price = price,
                Currency = currency,
                IsCanceled = is_canceled,
                IsFinished = is_finished
            };

            return model;
        }
    }
}
