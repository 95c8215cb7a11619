/*
 * Checks the client's request rules and error mapping without a real server. Resource paths and
 * query parameters come from lambdas kept in two dictionaries keyed by the test row's name, and
 * each theory looks its lambda up and compares the result with the expected string. Queries run
 * through a QueryArgs whose executor only records the parameter list it is handed. Server answers
 * are faked by a message handler placed under EpErrorHandlingMessageHandler, and each row checks
 * which exception type, if any, comes out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Evtalix.EasyProjects.Client;
using Evtalix.EasyProjects.Client.EasyProjectsServiceReference;
using Evtalix.EasyProjects.Client.Model;
using RestSharp.Portable;
using Xunit;
using EpTask = Evtalix.EasyProjects.Client.Model.Task;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Tests.EasyProjects
{
    /// <summary>The rules the client builds its requests by and reads the server's answers with.</summary>
    public class ClientRulesTests
    {
        /// <summary>
        /// Attribute arguments must be constants, so generic calls and entity objects cannot sit in
        /// InlineData, and each row names a lambda here instead. The post paths take the parent id
        /// from the entity, so TaskID 42 gives activities/42/assignees. The avatar path is cut at
        /// the first '&amp;', so only the part before it is compared.
        /// </summary>
        private static readonly Dictionary<string, Func<string>> Paths = new Dictionary<string, Func<string>>
        {
            ["task update shape"] = () => EpResourceNameConvention.GetResourceName<ClientTask>(),
            ["my projects"] = () => EpResourceNameConvention.GetResourceName<MyProjects>(),
            ["assignees read"] = () => EpResourceNameConvention.GetResourceName<TaskAssignee>(),
            ["assignee post"] = () => EpResourceNameConvention.GetResourceNameForPost(new TaskAssignee { TaskID = 42 }),
            ["member post"] = () => EpResourceNameConvention.GetResourceNameForPost(new ProjectMember { ProjectID = 7 }),
            ["task upload post"] = () => EpResourceNameConvention.GetResourceNameForPost(new TaskAttachmentUpload { TaskID = 5 }),
            ["attachment download"] = () => EpResourceNameConvention.GetResourceNameForId<TaskAttachmentStream>("9"),
            ["avatar"] = () => EpResourceNameConvention.GetResourceNameForId<AvatarImage>("3").Split('&')[0],
            ["list view"] = () => EpResourceNameConvention.GetResourceName<APITaskList>(),
            ["v2 values"] = () => EpResourceNameConvention.GetResourceName<CustomFieldMetaListValue>(),
            ["unmapped"] = () => EpResourceNameConvention.GetResourceName<ProjectStatusImage>()
        };

        /// <summary>
        /// The last row shows the fallback for a type with no mapped name: its full type name in
        /// lower case.
        /// </summary>
        [Theory]
        [InlineData("task update shape", "activities")]
        [InlineData("my projects", "myprojects")]
        [InlineData("assignees read", "activities-assignees")]
        [InlineData("assignee post", "activities/42/assignees")]
        [InlineData("member post", "projects/7/members")]
        [InlineData("task upload post", "activities/5/upload")]
        [InlineData("attachment download", "attachments/9/download")]
        [InlineData("avatar", "../../ImagePage.aspx?t=0")]
        [InlineData("list view", "views/activitylist")]
        [InlineData("v2 values", "../v2/customfieldvalues")]
        [InlineData("unmapped", "evtalix.easyprojects.client.model.projectstatusimage")]
        public void ResourcePaths(string entity, string path)
        {
            Assert.Equal(path, Paths[entity]());
        }

        /// <summary>
        /// Each entry applies filters, ordering or paging to the QueryArgs it is given and returns
        /// it for Execute.
        /// </summary>
        private static readonly Dictionary<string, Func<EpRestApi.QueryArgs<EpTask>, EpRestApi.QueryArgs<EpTask>>> Queries =
            new Dictionary<string, Func<EpRestApi.QueryArgs<EpTask>, EpRestApi.QueryArgs<EpTask>>>
            {
                ["text"] = q => q.FilterByEqual(x => x.Name, "O'Brien's quay"),
                ["text on an id field"] = q => q.FilterBy("ProjectID", "7", FilterOperator.NotEqual),
                ["flag"] = q => q.FilterByEqual(x => x.IsProjectMember, true),
                ["null"] = q => q.FilterBy(x => x.ParentID, null, FilterOperator.Equal),
                ["whole day"] = q => q.FilterBy(x => x.LastModificationDate, new DateTime(2024, 3, 5), FilterOperator.GreaterOrEqual),
                ["any of"] = q => q.FilterByOr(x => x.TaskStatusID, new object[] { 1, 2 }, FilterOperator.Equal),
                ["any of none"] = q => q.FilterByOr(x => x.TaskStatusID, new object[0], FilterOperator.Equal),
                ["and with raw or"] = q => q.FilterRaw(EpTask.Filter_TaskStatusCompletedFalse)
                    .FilterByOrRaw(x => x.ActualCompletionDate, new DateTime(2024, 3, 1), FilterOperator.Greater, EpTask.Filter_TaskStatusCompletedFalse),
                ["order"] = q => q.OrderBy(x => x.TaskID).OrderByDescending(x => x.Name),
                ["page"] = q => q.Skip(10).Take(50)
            };

        /// <summary>
        /// The rows show the encoding. A single quote in text is doubled, an id given as the string
        /// "7" is written bare, and null and booleans are written as literals. A date becomes
        /// DateTime'...'. FilterByOr wraps each value in parentheses joined by or, and an empty set
        /// adds no $filter at all. Without Skip or Take, $top=200 and $skip=0 are sent, and each
        /// OrderBy adds its own $orderby after them.
        /// </summary>
        [Theory]
        [InlineData("text", "$filter=Name eq 'O''Brien''s quay'&$top=200&$skip=0")]
        [InlineData("text on an id field", "$filter=ProjectID ne 7&$top=200&$skip=0")]
        [InlineData("flag", "$filter=IsProjectMember eq true&$top=200&$skip=0")]
        [InlineData("null", "$filter=ParentID eq null&$top=200&$skip=0")]
        [InlineData("whole day", "$filter=LastModificationDate ge DateTime'2024-03-05T00:00:00'&$top=200&$skip=0")]
        [InlineData("any of", "$filter=((TaskStatusID eq 1) or (TaskStatusID eq 2))&$top=200&$skip=0")]
        [InlineData("any of none", "$top=200&$skip=0")]
        [InlineData("and with raw or", "$filter=TaskStatus/TreatAsCompleted eq false and ((ActualCompletionDate gt DateTime'2024-03-01T00:00:00') or (TaskStatus/TreatAsCompleted eq false))&$top=200&$skip=0")]
        [InlineData("order", "$top=200&$skip=0&$orderby=TaskID&$orderby=Name desc")]
        [InlineData("page", "$top=50&$skip=10")]
        public async Task QueryParameters(string query, string sent)
        {
            IList<Parameter> parameters = null;
            // The executor stands in for the server call: it keeps the parameters it is given and
            // returns an empty list, so Execute completes without touching the network.
            var args = new EpRestApi.QueryArgs<EpTask>(p =>
            {
                parameters = p;
                return Task.FromResult(new List<EpTask>());
            });

            await Queries[query](args).Execute();

            // Names and values are joined as they are, not URL-encoded, so the expected strings
            // keep their spaces and quotes.
            Assert.Equal(sent, string.Join("&", parameters.Select(p => p.Name + "=" + p.Value)));
        }

        /// <summary>
        /// A fake innermost handler that never touches the network. It answers with a fixed status
        /// and reports the request as if it had ended at another path.
        /// </summary>
        private class Answer : HttpMessageHandler
        {
            private readonly HttpStatusCode _status;
            private readonly string _landedOn;

            public Answer(HttpStatusCode status, string landedOn)
            {
                _status = status;
                _landedOn = landedOn;
            }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                return Task.FromResult(new HttpResponseMessage(_status)
                {
                    RequestMessage = new HttpRequestMessage(request.Method, new Uri(request.RequestUri, _landedOn))
                });
            }
        }

        /// <summary>
        /// A 200 that lands on the login page from elsewhere counts as unauthorized, but asking for
        /// the login page itself and landing there does not throw. Landing on the error page or the
        /// not-found page maps to its own exception. Other statuses map by code, and 400 is left as
        /// a plain HttpRequestException.
        /// </summary>
        [Theory]
        [InlineData(200, "/rest/v1/projects", "/rest/v1/projects", null)]
        [InlineData(200, "/rest/v1/projects", "/LoginPage.aspx", "UnauthorizedException")]
        [InlineData(200, "/LoginPage.aspx", "/LoginPage.aspx", null)]
        [InlineData(200, "/rest/v1/projects", "/ErrorPage.aspx", "InternalServerErrorException")]
        [InlineData(200, "/rest/v1/projects", "/NotFound", "ServiceNotFoundException")]
        [InlineData(500, "/rest/v1/projects", "/rest/v1/projects", "InternalServerErrorException")]
        [InlineData(403, "/rest/v1/projects", "/rest/v1/projects", "ForbiddenException")]
        [InlineData(404, "/rest/v1/projects/9", "/rest/v1/projects/9", "EntityNotFoundException")]
        [InlineData(429, "/rest/v1/projects", "/rest/v1/projects", "ServiceQuotaExceededException")]
        [InlineData(400, "/rest/v1/projects", "/rest/v1/projects", "HttpRequestException")]
        public async Task AnswersBecomeTheClientsErrors(int status, string asked, string landedOn, string error)
        {
            // HttpMessageInvoker calls the handler chain directly, so
            // EpErrorHandlingMessageHandler sees the fake answer without an HttpClient.
            var invoker = new HttpMessageInvoker(new EpErrorHandlingMessageHandler(new Answer((HttpStatusCode)status, landedOn), null));

            var thrown = await Record.ExceptionAsync(() => invoker.SendAsync(new HttpRequestMessage(HttpMethod.Get, "http://ep.example" + asked), CancellationToken.None));

            // When nothing is thrown, the null-conditional gives null, which matches the rows that
            // expect no error.
            Assert.Equal(error, thrown?.GetType().Name);
        }
    }
}
