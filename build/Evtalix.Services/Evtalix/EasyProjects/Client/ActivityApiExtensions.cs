/*
 * Adds task operations to EpRestApi: marking the current user's work on a task done or resumed,
 * and fetching a task's message board history. Errors that show the server lacks an endpoint
 * become a NotSupportedException asking the user to have Easy Projects updated. History fetching
 * tries two request shapes in turn before giving up.
 */
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using Evtalix.EasyProjects.Client.Model;

using Evtalix.Services.EasyProjects.Client.Model.MessageBoard;
using Evtalix.Services.Exceptions;
using Newtonsoft.Json;
using NLog;
using RestSharp.Portable;
using HttpMethod = RestSharp.Portable.Method;

namespace Evtalix.EasyProjects.Client
{
    public static class ActivityApiExtensions
    {
        public static async Task SetActivityWorkIsDoneForCurrentUser(this EpRestApi api, int activityId, bool workIsDone = true)
        {
            try
            {
                // Builds a path relative to the client's base address; for example, id 42 with
                // workIsDone false posts to ../../api/v1/tasks/42/resume.
                RestRequest request = new RestRequest(string.Format("../../api/v1/tasks/{0}/{1}", activityId, workIsDone ? "done" : "resume"), HttpMethod.Post);

                await api.Execute<EpRestApi.EmptyResponse>(request);
            }
            catch (Evtalix.Framework.EntityNotFoundException)
            {
                throw new System.NotSupportedException("Done/Resume is not supported. Please contact administrator to update Easy Projects to the latest version.");
            }
        }

        public static async Task<MessageBoardModel> GetMessageBoardModel(this EpRestApi api, int activityId)
        {
            try
            {
                try
                {
                    // Tries the flat request shape first; a server error here falls through to the
                    // wrapped UiTaskDetailsModel shape below.
                    return await api.Post<MessageBoardModel>(new MessageBoardModel {TaskId = activityId});
                }
                catch (InternalServerErrorException)
                {
                    //try again with latest version of ep
                    var request = new UiTaskDetailsModel();
                    request.Request.TaskId = activityId;

                    var res = await api.Post<UiTaskDetailsModel>(request);

                    return res.MessageBoardModel;
                }
            }
            catch (InternalServerErrorException)
            {
                // Reached only when the retry also fails with a server error, because the first
                // attempt's error is caught by the inner handler.
                throw new System.NotSupportedException("Getting activity history not supported by your Easy Projects version. Please contact administrator to update Easy Projects to the latest version.");
            }
        }
    }
}
