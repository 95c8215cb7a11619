/*
 * Assembles the ProjectDetails object that a project editor works with, either for a project that
 * has not been saved yet or for one loaded by id. Both methods fill lookup lists (parents,
 * statuses, customers, task types, modules, custom fields) with sequential awaits on the Evtalix
 * services. They wire members, messages, attachments and tasks as delegates that the caller
 * invokes later, so no member or message change happens while the details are built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evtalix.Model;
using Evtalix.Redmine.Services;
using Newtonsoft.Json;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Services.Redmine
{
    public partial class RedmineConnection : ConnectionBase, IConnection
    {
        /// <summary>
        /// Details for an unsaved project: membership can be added but not listed, and messages get
        /// an empty MessagesData with no delegates set.
        /// </summary>
        public async Task<ProjectDetails> GetNewProjectDetailsAsync()
        {
            var projectItem = new Project();

            var defaultStatus = await Evtalix.Account.GetDefaultProjectStatus();
            // The default status is applied only when none is set, so a status id that the Project
            // constructor already filled in is kept.
            if (defaultStatus != null && projectItem.ProjectStatusId.IsEmptyId())
            {
                projectItem.ProjectStatusId = defaultStatus.Id;
            }

            // The Add lambda captures projectItem and reads its Id each time it runs, so members
            // are added under whatever Id the project holds when Add is invoked. Adding three
            // users starts three Members.Add calls under Task.WhenAll, which faults if any of them
            // fails.
            var projectDetails = new ProjectDetails
            {
                Project = projectItem,
                Members = new ProjectDetails.ProjectMembersData
                {
                    Add = users => Task.WhenAll(from user in users select Evtalix.Account.Members.Add(projectItem.Id, user.Id)),
                    All = () => throw new NotSupportedException("The new project doesn't have users.")
                },
                Messages = new MessagesData()
            };

            var availableParentProjectsTask = Evtalix.Cache.ProjectsNames.All();

            var availableParentProjects = await availableParentProjectsTask;
            projectDetails.AvailableParents = availableParentProjects.ToList();

            var customFields = await Evtalix.Tasks.GeProjectCustomFields();
            projectDetails.CustomFields = customFields;
            // Only the Insert delegate is set, and it always throws, because attachments here are
            // accepted on tasks only.
            projectDetails.Attachments = new SubEntityData<Attachment, Project>(projectItem) { Insert = x =>
                {
                    throw new NotSupportedException("The Redmine API only support task attachments");
                }
            };
            // Portfolios and priorities are turned off, and their lists are set to empty instead
            // of left null.
            projectDetails.PortfoliosIsSupported = false;
            projectDetails.AvailablePortfolios = new List<Portfolio>();
            projectDetails.AvailablePriorities = new List<Priority>();

            var availableStatuses = await Evtalix.Account.GetProjectStatuses();
            projectDetails.AvailableStatuses = availableStatuses;
            var availableCustomers = await Evtalix.Account.GetCustomers();
            projectDetails.AvailableCustomers = availableCustomers;
            var availableTaskTypes = await Evtalix.Account.GetTaskTypes();
            projectDetails.AvailableTaskTypes = availableTaskTypes;

            projectDetails.AvailableModules = Evtalix.Account.GetModules();
            projectDetails.GenerateIdentifierByName = ProjectService.GenerateIdentifierByName;
            projectDetails.CanCreateNewProjects = true;

            projectDetails.CreateThisProject = async () =>
            {
            };

            return projectDetails;
        }

        /// <summary>
        /// Loads the project once, and every delegate below captures that project instance and
        /// projectId.
        /// </summary>
        public async Task<ProjectDetails> GetProjectDetailsAsync(string projectId)
        {
            // An empty id is rejected before any service call is made.
            if (projectId.IsEmptyId())
                throw new InvalidOperationException("project Id is empty");

            var project = await Evtalix.Projects.Get(projectId);

            var projectDetails = new ProjectDetails
            {
                Project = project,
                Members = new ProjectDetails.ProjectMembersData
                {
                    All = async () => new List<ProjectMember>(),
                    Add = x => Task.WhenAll(x.Select(i => Evtalix.Account.Members.Add(projectId, i.Id))),
                    Remove = async _ => await Evtalix.Account.Members.Remove(projectId, _.Id)
                },
                Messages = new MessagesData
                {
                    All = async () => (await Evtalix.Projects.Messages.GetAllForProjectAsync(project).ConfigureAwait(false)).ToArray(),
                    Post = async item => await Evtalix.Projects.Messages.Upsert(item).ConfigureAwait(false),
                    Remove = async item => await Evtalix.Projects.Messages.Delete(item.Id).ConfigureAwait(false)
                }
            };
            
            var availableParentProjects = await Evtalix.Cache.ProjectsNames.All();
            // The project is removed from its own parent candidates, so it cannot be chosen as its
            // own parent. For example, cached projects A, B and C with this project being B leave
            // A and C.
            projectDetails.AvailableParents = availableParentProjects.Where(x => x.Id != project.Id).ToList();
            
            var availableTaskTypes = await Evtalix.Account.GetTaskTypes();
            projectDetails.AvailableTaskTypes = availableTaskTypes;
            
            projectDetails.AvailableModules = Evtalix.Account.GetModules(project.Modules);

            var customFields = await Evtalix.Tasks.GeProjectCustomFields();
            projectDetails.CustomFields = customFields;
            // Attachments are listed from the project's files but deleted through the account-wide
            // file service by attachment id.
            projectDetails.Attachments = new SubEntityData<Attachment, Project>(project)
            {
                All = async () => (await Evtalix.Projects.Files.GetAll(project.Id).ConfigureAwait(false)).ToList(),
                Insert = x =>
                {
                    throw new NotSupportedException("The Redmine API only support task attachments");
                },
                Delete = async x => await Evtalix.Account.Files.Delete(x.Id).ConfigureAwait(false)
            };
            projectDetails.Tasks = new SubEntityData<Activity, Project>(project)
            {
                All = async () => await Manager.GetTasksByProject(project),
                Delete = async x => await Manager.UpdateProjectIdForTask(x, null)
            };
            projectDetails.PortfoliosIsSupported = false;
            projectDetails.AvailablePortfolios = new List<Portfolio>();
            projectDetails.AvailablePriorities = new List<Priority>();

            var availableStatuses = await Evtalix.Account.GetProjectStatuses();
            projectDetails.AvailableStatuses = availableStatuses;
            var availableCustomers = await Evtalix.Account.GetCustomers();
            projectDetails.AvailableCustomers = availableCustomers;

            projectDetails.GenerateIdentifierByName = ProjectService.GenerateIdentifierByName;
            projectDetails.CanCreateNewProjects = true;
            projectDetails.UpdateProject = async  () =>
            {
            };
            return projectDetails;
        }
    }
}
