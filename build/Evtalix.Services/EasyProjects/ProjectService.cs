/*
 * Connects the app's project model to an EasyProjects client. Reads fetch projects, project name
 * lists, members, messages and attachments through client queries, and each server entity is
 * mapped to an Evtalix.Model type. Writes send new projects, messages, members and attachments
 * back. Most reads return lazy observables, so no request runs until a subscriber arrives, while
 * most writes block on the client call with Wait. The injected client makes every server call. The
 * connection supplies the current user, the user lookup that fills post authors, and the display
 * settings that GetMyProjects branches on. AddAttachments creates an attachment record through
 * InsertAttachment and then uploads the file into it, or falls back to a direct upload when the
 * record cannot be created.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Evtalix.Framework;
using Evtalix.Framework.Extensions;
using Evtalix.Model;
using EvbeVel.Client;
using EasyProjects.ClientModel.Entities;
using NLog;
using Message = Evtalix.Model.Message;
using Project = Evtalix.Model.Project;

namespace Evtalix.Services.EasyProjects
{
    /// <summary>
    /// Holds no state of its own beyond the static logger and the two injected dependencies, so
    /// every method works only through the client and the connection.
    /// </summary>
    public class ProjectService : IProjectService, IDataService<Project>
    {
        /// <summary>
        /// One shared static logger records the errors caught in GetPosts, GetAllPosts and
        /// AddAttachments.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetLogger("ProjectService");

        /// <summary>
        /// Every server request goes through this client: queries, single gets, posts and deletes.
        /// </summary>
        private readonly IEasyProjectsClient _client;
        /// <summary>
        /// Supplies CurrentUser as the author of new messages and attachments, the Users lookup
        /// that fills post authors, and the Settings that GetMyProjects branches on.
        /// </summary>
        private readonly EasyProjectsConnection _connection;

        /// <summary>
        /// Both dependencies are rejected when null, so the other methods dereference them without
        /// further checks.
        /// </summary>
        public ProjectService(IEasyProjectsClient client, EasyProjectsConnection connection)
        {
            if (client == null) throw new ArgumentNullException("client", "[NullGuard] client is null.");
            if (connection == null) throw new ArgumentNullException("connection", "[NullGuard] connection is null.");
           _client = client;
            _connection = connection;
        }

        /// <summary>
        /// Builds a lazy request for the attachment stream entity with this id and emits only its
        /// Stream property. Nothing is fetched until the result is subscribed.
        /// </summary>
        public IObservable<Stream> GetAttachmentAsStream(int id)
        {
            var result = _client.GetAsync<ProjectAttachmentStream>(id)
                                .Select(a => a.Stream);
            // The guard only tests whether the composed observable is null. It does not check the
            // Stream value emitted later.
            return result??throw new System.InvalidOperationException("[NullGuard] Return value of method 'System.IObservable`1<System.IO.Stream> Evtalix.Services.EasyProjects.ProjectService::GetAttachmentAsStream(System.Int32)' is null.");
        }

        /// <summary>
        /// Merges the project's messages and project attachments into one IPost sequence. Because
        /// of Concat, every message is emitted before any attachment, and the attachment query is
        /// subscribed only after the message query completes. Task attachments are not included
        /// here, unlike in GetAllPosts.
        /// </summary>
        public IObservable<IPost> GetPosts(int id)
        {
            // This catch only covers building the query; errors raised once the observable is
            // subscribed reach the subscriber, not this handler.
            try
            {
                // The project filter sits in the query before Async. GetAllPosts, by contrast,
                // filters after pulling every row.
                var results = _client.Query<global::EasyProjects.ClientModel.Entities.Message>()
                                  .Where(m => m.ProjectID == id)
                                  .Async()
                                  .Select(m => new Message
                                               {
                                                   MessageId = m.MessageID,
                                                   MessageText = m.MessageText,
                                                   TaskId = m.TaskID,
                                                   ProjectId = m.ProjectID,
                                                   UserId = m.UserID,
                                                   PostDate = m.PostDate
                                               })
                                  .Cast<IPost>()
                                  .Concat(_client.Query<global::EasyProjects.ClientModel.Entities.ProjectAttachment>()
                                                 .Where(t => t.ProjectID == id)
                                                 .Async()
                                                 .Select(a => new Evtalix.Model.ProjectAttachment
                                                              {
                                                                  ProjectAttachmentID = a.ProjectAttachmentID,
                                                                  Description = a.Description,
                                                                  ProjectId = a.ProjectID,
                                                                  PostDate = a.UploadDate,
                                                                  UserId = a.UserID,
                                                                  FileType = a.FileType,
                                                                  FileName = a.FileName,
                                                                  FileLength = a.FileLength,
                                                                  FileContents = a.FileContents
                                                              })
                                                 .Cast<IPost>())
                                  .Do(message =>
                                          {
                                              // Runs once per emitted post and blocks the pipeline
                                              // thread until the author is fetched, so N posts
                                              // cost N sequential user lookups before each item
                                              // reaches the subscriber.
                                              message.User = _connection.Users.Get(message.UserId)
                                                                        .Wait();
                                          });
                // No request has run at this point. Each subscription repeats both queries and
                // every per-post user lookup.
                return results;
            }
            catch (Exception ex)
            {
                // Logs the failure and turns it into an error observable, so callers see failures
                // through OnError, the same way as failures that happen after subscription.
                Logger.ErrorException(ex.Message,ex);
                return Observable.Throw<IPost>(ex);
            }
        }

        /// <summary>
        /// Returns messages and task attachments from all projects posted strictly after fromDate,
        /// compared at whole-second precision. For example, with fromDate 10:15:30, a post at
        /// 10:15:30.700 rounds to 10:15:30 and is excluded, while one at 10:15:31 is included.
        /// Project attachments are not part of this result.
        /// </summary>
        public IObservable<IPost> GetAllPosts(DateTime fromDate)
        {
            try
            {
                // This query has no server-side date filter and is not made async, so every
                // message and task attachment is pulled and filtered on the client; the cost grows
                // with the whole history, not with fromDate.
                var messages = _client.Query<global::EasyProjects.ClientModel.Entities.Message>()
                                      .Select(m => new Message
                                                   {
                                                       MessageId = m.MessageID,
                                                       MessageText = m.MessageText,
                                                       ProjectId = m.ProjectID,
                                                       TaskId = m.TaskID,
                                                       UserId = m.UserID,
                                                       PostDate = m.PostDate
                                                   })
                                      .Cast<IPost>()
                                      .Concat(_client.Query<global::EasyProjects.ClientModel.Entities.TaskAttachment>()
                                                     .Select(a => new Evtalix.Model.TaskAttachment
                                                                  {
                                                                      TaskAttachmentId = a.TaskAttachmentID,
                                                                      TaskId = a.TaskID,
                                                                      Description = a.Description,
                                                                      PostDate = a.UploadDate,
                                                                      UserId = a.UserID,
                                                                      FileType = a.FileType,
                                                                      FileName = a.FileName,
                                                                      FileLength = a.FileLength,
                                                                      FileContents = a.FileContents
                                                                  })
                                                     .Cast<IPost>())
                                      .Where(container => Round(container.PostDate) > fromDate)
                                      .ToObservable()
                                      .Do(message =>
                                              {
                                                  // Same blocking per-item author lookup as GetPosts;
                                                  // it runs on whichever thread enumerates the
                                                  // ToObservable sequence.
                                                  message.User = _connection.Users.Get(message.UserId)
                                                                            .Wait();
                                              });
                // Because ToObservable enumerates the query only on subscription, the query, the
                // date filter and the user lookups all run then. Exceptions from any of them reach
                // the subscriber rather than the catch below.
                return messages;
            }
            catch (Exception ex)
            {
                // Same handling as in GetPosts: the error is logged and returned as an error
                // observable instead of being thrown.
                Logger.ErrorException(ex.Message,ex);
                return Observable.Throw<IPost>(ex);
            }
        }

        /// <summary>
        /// Drops the sub-second part so that stored dates with fractional seconds compare by whole
        /// seconds, e.g. 10:15:30.700 becomes 10:15:30 and is not greater than a fromDate of
        /// 10:15:30.
        /// </summary>
        private DateTime Round(DateTime time)
        {
            // The DateTime constructor drops milliseconds and smaller ticks, and the new value's
            // Kind is Unspecified. DateTime comparison uses ticks only, so the comparison with
            // fromDate ignores Kind on both sides.
            return new DateTime(time.Year,
                                time.Month,
                                time.Day,
                                time.Hour,
                                time.Minute,
                                time.Second);
        }

        /// <summary>
        /// Posts a new message to project id as the current user and waits for the created entity
        /// before returning it. A null text is rejected; an empty string is posted as is.
        /// </summary>
        public IPost PostMessage(int id, string text)
        {
            if (text == null) throw new ArgumentNullException("text", "[NullGuard] text is null.");
            var message = new global::EasyProjects.ClientModel.Entities.Message
                          {
                              // Uses the local clock; the date stored is whatever the server
                              // returns in the posted entity.
                              PostDate = DateTime.Now,
                              MessageText = text,
                              ProjectID = id,
                              UserID = _connection.CurrentUser.UserId
                          };
            // The blocking Single waits for the post to finish and returns its one element. It
            // throws if the sequence is empty or has more than one element, and it rethrows any
            // server error here instead of returning it.
            var addedMessage = _client.PostAsync(message)
                                      .Select(m => new Message
                                                   {
                                                       MessageId = m.MessageID,
                                                       MessageText = m.MessageText,
                                                       ProjectId = m.ProjectID,
                                                       UserId = m.UserID,
                                                       PostDate = m.PostDate
                                                   })
                                      .Single();
            // The returned message is given the current user directly instead of looking it up,
            // since the poster is always the current user here.
            addedMessage.User = _connection.CurrentUser;
            return addedMessage??throw new System.InvalidOperationException("[NullGuard] Return value of method 'Evtalix.Model.IPost Evtalix.Services.EasyProjects.ProjectService::PostMessage(System.Int32,System.String)' is null.");
        }

        /// <summary>
        /// Chooses the delete call by the runtime type of the post and waits for the server each
        /// time. A rejected delete surfaces as an exception from Wait.
        /// </summary>
        public void DeletePost(IPost post)
        {
            if (post == null) throw new ArgumentNullException("post", "[NullGuard] post is null.");
            // A post that is neither a project attachment nor a message is ignored, and a task
            // attachment is not deleted by this method.
            if (post is Evtalix.Model.ProjectAttachment)
            {
                // The cast cannot fail, because the type check above has just passed.
                var projectAttachment = (Evtalix.Model.ProjectAttachment)post;
                // The delete call takes the ID as a string, hence the conversion; the call blocks
                // until the server responds.
                _client.DeleteAsync<global::EasyProjects.ClientModel.Entities.ProjectAttachment>(Convert.ToString(projectAttachment.ProjectAttachmentID))
                       .Wait();
            }
            if (post is Message)
            {
                var message = (Message)post;
                _client.DeleteAsync<global::EasyProjects.ClientModel.Entities.Message>(Convert.ToString(message.MessageId))
                       .Wait();
            }
        }

        /// <summary>
        /// Uploads each attachment on a worker from Parallel.ForEach. An empty array does nothing.
        /// Exceptions thrown inside the loop reach the caller wrapped in an AggregateException once
        /// the loop stops, and uploads already running may still finish.
        /// </summary>
        public void AddAttachments(params Evtalix.Model.ProjectAttachment[] attachments)
        {
            if (attachments == null) throw new ArgumentNullException("attachments", "[NullGuard] attachments is null.");
            // Attachments are processed concurrently, so their upload order is not preserved; only
            // the whole call blocks until every one has finished.
            Parallel.ForEach(attachments,
                             attachment =>
                                 {
                                     // Attachments without contents are skipped silently, and
                                     // FileContents is cast to byte[], so any other content type
                                     // throws inside the parallel loop.
                                     if (attachment.FileContents == null) return;
                                     // The stream wraps the caller's byte array and must stay open
                                     // until the blocking upload below completes, which is why
                                     // both steps sit inside the using block.
                                     using (var fileStream = new MemoryStream((byte[])attachment.FileContents))
                                     {
                                         // The caller's attachment objects are updated in place
                                         // with the current user, even if the upload later fails.
                                         attachment.UserId = _connection.CurrentUser.UserId;
                                         // The caller's attachment also gets the CurrentUser
                                         // object itself, so the caller can show the author
                                         // without a lookup.
                                         attachment.User = _connection.CurrentUser;
                                         // Records whether creating the record failed. This flag
                                         // alone picks between the two upload paths below.
                                         bool error = false;
                                         // Stays null when InsertAttachment throws, and is read
                                         // only on the path where it succeeded.
                                         global::EasyProjects.ClientModel.Entities.ProjectAttachment newAttachment = null;

                                         try
                                         {
                                             // If creating the attachment record throws, the catch
                                             // below switches to the upload path that creates the
                                             // attachment from the file itself; any failure there
                                             // is logged and rethrown.
                                             newAttachment = InsertAttachment(attachment);
                                         }
                                         catch (Exception)
                                         {
                                             // The insert exception is discarded without logging;
                                             // the fallback upload takes over.
                                             error = true;
                                         }

                                         try
                                         {
                                             // On success the file goes into the new record by its
                                             // ID; otherwise a fresh upload carries the project ID
                                             // itself.
                                             if (!error)
                                             {
                                                 // The record already exists, so only the file
                                                 // content is attached to it by its new ID.
                                                 var projectAtachUpdateUpload = new ProjectAttachmentUpdateUpload
                                                                                {
                                                                                    ProjectAttachmentID = newAttachment.ProjectAttachmentID,
                                                                                    Stream = fileStream,
                                                                                    FileName = attachment.FileName,
                                                                                    ContentType = StreamUtility.GetContentType(attachment.FileName)
                                                                                };
                                                 // The result of the upload is not inspected. Only an
                                                 // exception raised by Wait signals failure.
                                                 var upload = _client.PostAsync(projectAtachUpdateUpload);
                                                 upload.Wait();
                                             }
                                             else
                                             {
                                                 // Fallback when the record could not be inserted: a
                                                 // single upload request carrying the project ID,
                                                 // file name and content type.
                                                 var projectAttachUpload = new ProjectAttachmentUpload
                                                                           {
                                                                               ProjectID = attachment.ProjectId,
                                                                               Stream = fileStream,
                                                                               FileName = attachment.FileName,
                                                                               ContentType = StreamUtility.GetContentType(attachment.FileName)
                                                                           };
                                                 // Waiting here keeps fileStream alive for the whole
                                                 // request, just as on the other path.
                                                 _client.PostAsync(projectAttachUpload)
                                                        .Wait();
                                             }
                                         }
                                         catch (Exception ex)
                                         {
                                             // The error is logged on the worker thread. The bare
                                             // throw keeps the original stack trace inside the
                                             // AggregateException that Parallel.ForEach raises.
                                             Logger.ErrorException(ex.Message, ex);
                                             throw;
                                         }

                                     }
                                 });
        }

        /// <summary>
        /// Creates the attachment metadata record on the server and blocks until it returns; the
        /// file bytes are sent separately.
        /// </summary>
        private global::EasyProjects.ClientModel.Entities.ProjectAttachment InsertAttachment(Evtalix.Model.ProjectAttachment attachment)
        {
            // Only metadata is sent here: UploadDate comes from the caller's PostDate, FileType is
            // derived from the file name with the same helper the uploads use, and the author is
            // always the current user, not attachment.UserId.
            var projectAttachment = new global::EasyProjects.ClientModel.Entities.ProjectAttachment
                                    {
                                        ProjectID = attachment.ProjectId,
                                        Description = attachment.Description,
                                        FileName = attachment.FileName,
                                        UploadDate = attachment.PostDate,
                                        UserID = _connection.CurrentUser.UserId,
                                        FileType = StreamUtility.GetContentType(attachment.FileName)
                                    };
            // Wait returns the last element the post emits, which is the created entity with its
            // server-assigned ID. It throws if the post emits nothing or fails.
            return _client.PostAsync(projectAttachment)
                          .Wait();
        }


        /// <summary>
        /// Lazily fetches one project by id and maps its fields onto the model Project. The request
        /// runs only on subscription.
        /// </summary>
        public IObservable<Project> Get(int id)
        {
            var result = _client.GetAsync<global::EasyProjects.ClientModel.Entities.Project>(id)
                                .Select(p => new Project
                                             {
                                                 ProjectId = p.ProjectID,
                                                 Name = p.Name,
                                                 Progress = p.Progress,
                                                 CreationDate = p.CreationDate,
                                                 CreatorId = p.CreatorID,
                                                 Description = p.Description,
                                                 CustomerId = p.CustomerID,
                                                 ProjectStatusId = p.ProjectStatusID,
                                                 PriorityId = p.PriorityID,
                                                 PortfolioId = p.PortfolioID,
                                                 EndDate = p.EndDate,
                                                 StartDate = p.StartDate,
                                                 LastModificationDate = p.LastModificationDate
                                             });
            return result??throw new System.InvalidOperationException("[NullGuard] Return value of method 'System.IObservable`1<Evtalix.Model.Project> Evtalix.Services.EasyProjects.ProjectService::Get(System.Int32)' is null.");
        }

        /// <summary>
        /// Lazily queries every project with no filter or ordering, mapped the same way as Get.
        /// </summary>
        public IObservable<Project> All()
        {
            // The stopwatch measures only building the observable, not the request, because
            // nothing is fetched until subscription.
            var stopwatch = Stopwatch.StartNew();
              var allProjectsTask = _client.Query<global::EasyProjects.ClientModel.Entities.Project>()
                                           .Async()
                                           .Select(p => new Project
                                                        {
                                                            ProjectId = p.ProjectID,
                                                            Name = p.Name,
                                                            Progress = p.Progress,
                                                            CreationDate = p.CreationDate,
                                                            CreatorId = p.CreatorID,
                                                            Description = p.Description,
                                                            CustomerId = p.CustomerID,
                                                            ProjectStatusId = p.ProjectStatusID,
                                                            PriorityId = p.PriorityID,
                                                            PortfolioId = p.PortfolioID,
                                                            EndDate = p.EndDate,
                                                            StartDate = p.StartDate,
                                                            LastModificationDate = p.LastModificationDate
                                                        });
            
            // Debug.WriteLine is compiled only into builds with DEBUG defined, but the stopwatch
            // runs in every build.
            stopwatch.Stop();
            Debug.WriteLine("ProjectService.All " + stopwatch.ElapsedMilliseconds + "ms");
            // Throws only if the composed observable is null; an empty project list is a normal
            // empty sequence.
            if (allProjectsTask == null) throw new System.InvalidOperationException("[NullGuard] Return value of method 'System.IObservable`1<Evtalix.Model.Project> Evtalix.Services.EasyProjects.ProjectService::All()' is null.");
            return allProjectsTask;
        }

        /// <summary>
        /// Builds a lazy insert. Nothing is posted until the result is subscribed, and each
        /// subscription posts again and creates another project. BillingType is always set to 1,
        /// whatever the input project holds.
        /// </summary>
        public IObservable<Unit> Insert(Project project)
        {
            if (project == null) throw new ArgumentNullException("project", "[NullGuard] project is null.");
            var savedProject = new global::EasyProjects.ClientModel.Entities.Project
                               {
                                   Name = project.Name,
                                   StartDate = project.StartDate,
                                   EndDate = project.EndDate,
                                   Description = project.Description,
                                   ProjectStatusID = project.ProjectStatusId,
                                   PriorityID = project.PriorityId,
                                   Progress = project.Progress,
                                   PortfolioID = project.PortfolioId,
                                   BillingType = 1
                               };

            // Do runs before Select, so project.ProjectId already holds the server-assigned ID
            // when the subscriber receives the Unit.
            var result = _client.PostAsync(savedProject)
                                .Do(newProject => { project.ProjectId = newProject.ProjectID; })
                                .Select(newProject => Unit.Default);

            return result??throw new System.InvalidOperationException("[NullGuard] Return value of method 'System.IObservable`1<System.Reactive.Unit> Evtalix.Services.EasyProjects.ProjectService::Insert(Evtalix.Model.Project)' is null.");
        }

        /// <summary>
        /// Rejects every call after the null check.
        /// </summary>
        public IObservable<Unit> Update(Project project)
        {
            if (project == null) throw new ArgumentNullException("project", "[NullGuard] project is null.");
            // The null check runs first, so a null argument still raises ArgumentNullException
            // instead of NotSupportedException.
            throw new NotSupportedException();
        }

        /// <summary>
        /// No argument check happens first, so every call throws NotSupportedException straight
        /// away.
        /// </summary>
        public IObservable<Unit> Delete(int projectId)
        {
            throw new NotSupportedException();
        }


        /// <summary>
        /// Adds each user to project id as a member with that user's RoleId. An empty array posts
        /// nothing. The project id is passed through unchecked.
        /// </summary>
        public void AddMembers(int id, params Evtalix.Model.User[] users)
        {
            if (users == null) throw new ArgumentNullException("users", "[NullGuard] users is null.");
            // The projection is lazy and each member is posted one at a time, blocking on each; a
            // failure stops the loop and leaves earlier members already added.
            var members = users.Select(u => new global::EasyProjects.ClientModel.Entities.ProjectMember
                                            {
                                                // Every member row gets the same project id; only
                                                // the user and role differ.
                                                ProjectID = id,
                                                UserID = u.UserId,
                                                RoleID = u.RoleId
                                            });
            // Because Select is lazy, each member is built just before it is posted, and a user
            // that fails part-way through stops the loop at that point.
            foreach (var member in members)
            {
                _client.PostAsync(member)
                       .Wait();
            }
        }

        /// <summary>
        /// The two display settings choose among four sources: the user's own projects with or
        /// without completed ones, or all projects with or without completed ones.
        /// </summary>
        public IObservable<ProjectNames> GetMyProjects()
        {
            // The settings are read when the method is called. An observable already returned
            // keeps the source chosen at that time, even if the settings change later.
            if (_connection.Settings.IsDisplayOnlyMyProjects)
            {
                if (_connection.Settings.IsDisplayCompletedProjects)
                {
                    // With no status filter, the current user's completed projects are included,
                    // sorted by name.
                    var result = _client.Query<MyProjects>()
                                        .OrderBy(o => o.Name)
                                        .Async()
                                        .Select(p => new ProjectNames
                                                     {
                                                         Name = p.Name,
                                                         ProjectId = p.ProjectID
                                                     });
                    return result??throw new System.InvalidOperationException("[NullGuard] Return value of method 'System.IObservable`1<Evtalix.Model.ProjectNames> Evtalix.Services.EasyProjects.ProjectService::GetMyProjects()' is null.");
                }
                else
                {
                    // Projects whose status is marked TreatAsCompleted are left out, so only open
                    // projects of the current user remain.
                    var result = _client.Query<MyProjects>()
                                        .Where(p => p.ProjectStatus.TreatAsCompleted == false)
                                        .OrderBy(o => o.Name)
                                        .Async()
                                        .Select(p => new ProjectNames
                                                     {
                                                         Name = p.Name,
                                                         ProjectId = p.ProjectID
                                                     });
                    return result??throw new System.InvalidOperationException("[NullGuard] Return value of method 'System.IObservable`1<Evtalix.Model.ProjectNames> Evtalix.Services.EasyProjects.ProjectService::GetMyProjects()' is null.");
                }
            }
            else
            {
                // Same test as the inner branch above, written as a comparison with false: all
                // projects, excluding completed ones.
                if (_connection.Settings.IsDisplayCompletedProjects == false)
                {
                    var result = _client.Query<global::EasyProjects.ClientModel.Entities.Project>()
                                        .Where(p => p.ProjectStatus.TreatAsCompleted == false)
                                        .OrderBy(o => o.Name)
                                        .Async()
                                        .Select(p => new ProjectNames
                                                     {
                                                         Name = p.Name,
                                                         ProjectId = p.ProjectID
                                                     });
                    return result??throw new System.InvalidOperationException("[NullGuard] Return value of method 'System.IObservable`1<Evtalix.Model.ProjectNames> Evtalix.Services.EasyProjects.ProjectService::GetMyProjects()' is null.");
                }
                else
                {
                    // Showing all projects including completed ones uses the lighter project names
                    // list instead of full project entities.
                    return GetProjects()??throw new System.InvalidOperationException("[NullGuard] Return value of method 'System.IObservable`1<Evtalix.Model.ProjectNames> Evtalix.Services.EasyProjects.ProjectService::GetMyProjects()' is null.");
                }
            }
        }

        /// <summary>
        /// Lists every project's name and ID from the names list, sorted by name, with no filter on
        /// completion status or membership.
        /// </summary>
        public IObservable<ProjectNames> GetProjects()
        {
            // Results are sorted by name on the server before being mapped.
            var result = _client.Query<APIProjectNamesList>()
                    .OrderBy(o => o.Project_Name)
                    .Async()
                    .Select(it => new ProjectNames
                   {
                       Name = it.Project_Name,
                       ProjectId = it.Project_ProjectID
                   });
            return result??throw new System.InvalidOperationException("[NullGuard] Return value of method 'System.IObservable`1<Evtalix.Model.ProjectNames> Evtalix.Services.EasyProjects.ProjectService::GetProjects()' is null.");
        }

        /// <summary>
        /// Has no ordering. Duplicate rows for the same ID, if the list holds any, are all emitted.
        /// </summary>
        public IObservable<ProjectNames> GetProject(int id)
        {
            // Emits every matching name row; an unknown ID yields an empty sequence, not an error.
            var result = _client.Query<APIProjectNamesList>().Where(p => p.Project_ProjectID == id)
                    .Async()
                    .Select(it => new ProjectNames
                                     {
                                         Name = it.Project_Name,
                                         ProjectId = it.Project_ProjectID
                                     });
            return result??throw new System.InvalidOperationException("[NullGuard] Return value of method 'System.IObservable`1<Evtalix.Model.ProjectNames> Evtalix.Services.EasyProjects.ProjectService::GetProject(System.Int32)' is null.");
        }

        /// <summary>
        /// Lazily emits the member rows of project id with their user, role and member IDs only.
        /// User details are not looked up, unlike the authors in GetPosts.
        /// </summary>
        public IObservable<Evtalix.Model.ProjectMember> GetMembers(int id)
        {
            var members = _client.Query<global::EasyProjects.ClientModel.Entities.ProjectMember>()
                                 .Where(member => member.ProjectID == id)
                                 .Async()
                                 .Select(p => new Evtalix.Model.ProjectMember
                                              {
                                                  UserId = p.UserID,
                                                  RoleId = p.RoleID,
                                                  ProjectMemberId = p.ProjectMemberID,
                                                  ProjectId = p.ProjectID
                                              });
            return members??throw new System.InvalidOperationException("[NullGuard] Return value of method 'System.IObservable`1<Evtalix.Model.ProjectMember> Evtalix.Services.EasyProjects.ProjectService::GetMembers(System.Int32)' is null.");
        }
    }
}
