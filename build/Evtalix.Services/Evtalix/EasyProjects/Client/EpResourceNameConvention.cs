/*
 * Maps client model types to relative resource paths for the service. GetResourceName is a chain
 * of exact type comparisons that returns either a fixed path or a template with a "{0}"
 * placeholder. GetResourceNameForId and GetResourceNameForPost build on it: for certain types they
 * fill the template with an id or with a key taken from the entity, or they return a separate
 * image or page path. Paths starting with "../" point outside the base address the caller resolves
 * them against.
 */
using System;
using Evtalix.EasyProjects.Client.Model;
using Evtalix.EasyProjects.Client.EasyProjectsServiceReference;
using Evtalix.Services.EasyProjects.Client.Model.MessageBoard;
using Evtalix.Services.EasyProjects.Client.Model;
using TaskAttachment = Evtalix.EasyProjects.Client.Model.TaskAttachment;
using TaskAttachmentStream = Evtalix.EasyProjects.Client.Model.TaskAttachmentStream;
using TaskAttachmentUpload = Evtalix.EasyProjects.Client.Model.TaskAttachmentUpload;
using TaskAttachmentUpdateUpload = Evtalix.EasyProjects.Client.Model.TaskAttachmentUpdateUpload;
using TaskStatus = Evtalix.EasyProjects.Client.Model.TaskStatus;
using TaskStatusImage = Evtalix.EasyProjects.Client.Model.TaskStatusImage;

namespace Evtalix.EasyProjects.Client
{
    internal class EpResourceNameConvention
    {
        public static string GetResourceName<T>()
        {
            return GetResourceName(typeof (T));
        }

        /// <summary>
        /// Comparisons use exact Type equality, so a subclass of a listed type does not match its
        /// base entry and reaches the fallback at the end. Several types share a path: ClientTask
        /// and Task both give "activities", and MyProject and MyProjects both give "myprojects".
        /// Templates containing "{0}" are returned unformatted here; callers fill them with
        /// String.Format.
        /// </summary>
        public static string GetResourceName(Type entityType)
        {
            if (entityType == typeof (ClientTask))
            {
                return "activities";
            }
            if (entityType == typeof (Task))
            {
                return "activities";
            }
            if (entityType == typeof (Project))
            {
                return "projects";
            }
            if (entityType == typeof(MyProject))
            {
                return "myprojects";
            }
            if (entityType == typeof (ProjectAttachment))
            {
                return "projects-attachments";
            }
            if (entityType == typeof (ProjectAttachmentStream))
            {
                return "projects-attachments/{0}/download";
            }
            if (entityType == typeof (ProjectAttachmentUpload))
            {
                return "projects/{0}/upload";
            }
            if (entityType == typeof (ProjectAttachmentUpdateUpload))
            {
                return "projects-attachments/{0}/upload";
            }
            if (entityType == typeof (ProjectStatus))
            {
                return "projectstatuses";
            }
            if (entityType == typeof (Category))
            {
                return "categories";
            }
            if (entityType == typeof (ProjectMember))
            {
                return "projects-members";
            }
            if (entityType == typeof (TaskAttachment))
            {
                return "attachments";
            }
            if (entityType == typeof (TaskAttachmentStream))
            {
                return "attachments/{0}/download";
            }
            if (entityType == typeof (TaskAttachmentUpload))
            {
                return "activities/{0}/upload";
            }
            if (entityType == typeof (TaskAttachmentUpdateUpload))
            {
                return "attachments/{0}/upload";
            }
            if (entityType == typeof (MessageAttachmentUpload))
            {
                return "messages/{0}/upload";
            }
            if (entityType == typeof (TaskStatus))
            {
                return "taskstatuses";
            }
            if (entityType == typeof (Priority))
            {
                return "priority";
            }
            if (entityType == typeof (TaskAssignee))
            {
                return "activities-assignees";
            }
            if (entityType == typeof (Portfolio))
            {
                return "portfolios";
            }
            if (entityType == typeof (TimeEntry))
            {
                return "timelogs";
            }
            if (entityType == typeof (User))
            {
                return "users";
            }
            if (entityType == typeof (Role))
            {
                return "roles";
            }
            if (entityType == typeof (Customer))
            {
                return "customers";
            }
            if (entityType == typeof (CalendarEvent))
            {
                return "calendar";
            }
            if (entityType == typeof (Message))
            {
                return "messages";
            }
            if (entityType == typeof (APITaskList))
            {
                return "views/activitylist";
            }
            if (entityType == typeof (APIProjectNamesList))
            {
                return "views/projectnameslist";
            }
            if (entityType == typeof (WorkflowEvent))
            {
                return "inner/WorkflowEvents";
            }
            if (entityType == typeof (Event))
            {
                return "inner/Events";
            }
            if (entityType == typeof (TaskType))
            {
                return "inner/TaskTypes";
            }
            if (entityType == typeof (CompanyLogo))
            {
                // This path already carries its own query string.
                return "../../Common.ashx/CompanyLogo?size=BIG";
            }
            if (entityType == typeof(CustomFieldMeta))
            {
                return "inner/customfields";
            }
            if (entityType == typeof(CustomFieldMetaListValue))
            {
                return "../v2/customfieldvalues";
            }
            if (entityType == typeof(CustomFieldRestrictions))
            {
                return "../v2/customfieldrestrictions";
            }
            if (entityType == typeof(AccountInfo))
            {
                return "system/account";
            }
            if (entityType == typeof(MyActivities))
            {
                return "myactivities";
            }
            if (entityType == typeof(MyProjects))
            {
                return "myprojects";
            }
            // For any type not listed, the lowercased Type.ToString() is used, which is the full
            // name including the namespace; for example, a class Foo in namespace A.B gives
            // "a.b.foo".
            return entityType.ToString().ToLower();
        }

        /// <summary>
        /// Builds a path for reading one entity identified by id.
        /// </summary>
        public static string GetResourceNameForId<T>(string id)
        {
            Type type = typeof (T);
            if (type == typeof (TaskStatusImage))
            {
                // Each call appends the current DateTime.Now.Ticks as the hash value, so the URL
                // differs on every call; for example, id "12" gives
                // "../../ImagePage.aspx?t=5&id=12&hash=" followed by the tick count. The t value
                // is the only part that differs between the three image types.
                return String.Format("../../ImagePage.aspx?t=5&id={0}&hash={1}", id, DateTime.Now.Ticks);
            }
            if (type == typeof (ProjectStatusImage))
            {
                return String.Format("../../ImagePage.aspx?t=4&id={0}&hash={1}", id, DateTime.Now.Ticks);
            }
            if (type == typeof (AvatarImage))
            {
                return String.Format("../../ImagePage.aspx?t=0&id={0}&hash={1}", id, DateTime.Now.Ticks);
            }
            // Only the two attachment stream types have their "{0}" filled with the id here; for
            // example, TaskAttachmentStream with id "9" gives "attachments/9/download".
            if (type == typeof (TaskAttachmentStream) || type == typeof (ProjectAttachmentStream))
            {
                return String.Format(GetResourceName<T>(), id);
            }
            // Every other type gets its plain resource name from GetResourceName, with no id
            // added.
            return GetResourceName<T>();
        }

        /// <summary>
        /// Picks a path for posting an entity by testing its runtime type in a fixed order and
        /// returning at the first match. The templates themselves come from
        /// GetResourceName&lt;T&gt;, so they depend on the compile-time T and not on the runtime
        /// type of the entity. A null entity matches none of the tests and falls through to the
        /// plain resource name.
        /// </summary>
        public static string GetResourceNameForPost<T>(T entity)
        {
            var assignee = entity as TaskAssignee;
            if (assignee != null)
            {
                // Example: an assignee with TaskID 42 gives "activities/42/assignees".
                return String.Format("activities/{0}/assignees", assignee.TaskID);
            }

            if (entity is MessageBoardModel)
            {
                return "../../MessageBoard/GetMessageBoardData";
            }

            if (entity is UiTaskDetailsModel)
            {
                return "../../TaskDetails/GetDetails";
            }

            var member = entity as ProjectMember;
            if (member != null)
            {
                return String.Format("projects/{0}/members", member.ProjectID);
            }

            var taskAttachmentUplaod = entity as TaskAttachmentUpload;
            if (taskAttachmentUplaod != null)
            {
                // Example: a task attachment upload with TaskID 7 fills "activities/{0}/upload" to
                // give "activities/7/upload".
                return String.Format(GetResourceName<T>(), taskAttachmentUplaod.TaskID);
            }

            var projectAttachmentUplaod = entity as ProjectAttachmentUpload;
            if (projectAttachmentUplaod != null)
            {
                return String.Format(GetResourceName<T>(), projectAttachmentUplaod.ProjectID);
            }

            var taskAttachmentUpdateUplaod = entity as TaskAttachmentUpdateUpload;
            if (taskAttachmentUpdateUplaod != null)
            {
                // Update uploads use the attachment's own Id, not the owning task's id, so Id 5
                // gives "attachments/5/upload".
                return String.Format(GetResourceName<T>(), taskAttachmentUpdateUplaod.Id);
            }

            var projectAttachmentUpdateUplaod = entity as ProjectAttachmentUpdateUpload;
            if (projectAttachmentUpdateUplaod != null)
            {
                return String.Format(GetResourceName<T>(), projectAttachmentUpdateUplaod.Id);
            }

            var messageAttachmentUpload = entity as MessageAttachmentUpload;
            if (messageAttachmentUpload != null)
            {
                // A message attachment upload with MessageID 3 gives "messages/3/upload".
                return String.Format(GetResourceName<T>(), messageAttachmentUpload.MessageID);
            }
            // Entities that need no key in the path get their plain resource name.
            return GetResourceName<T>();
        }
    }
}
