/*
 * Moves attachments between the app's attachment model and a Redmine server. Uploads go through
 * the REST client's file upload. Reads use the lazily created Redmine manager to fetch attachment
 * metadata and, when asked, the file bytes. Deletion always throws, and the project attachment
 * listing makes no server call.
 */
using Evtalix.Framework.Infrastructure;
using Evtalix.Model;
using Evtalix.Model.Base;
using Evtalix.Redmine.ClientModel;
using Redmine.Net.Api;
using Redmine.Net.Api.Types;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Threading.Tasks;
using Nito.AsyncEx;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.Redmine.Services
{
    public class AttachmentService
    {
        /// <summary>
        /// Created on first await and then shared; GetAsStream and Get both await it and get the
        /// same manager each time.
        /// </summary>
        private readonly AsyncLazy<RedmineManager> _client;
        private readonly RedmineRestClient _restClient;

        public AttachmentService(AsyncLazy<RedmineManager> client, RedmineRestClient restClient)
        {
            _client = client;
            _restClient = restClient;
        }

        /// <summary>
        /// When used to remove a attachment thorw
        /// </summary>
        /// <param name="attachment"></param>
        /// <exception cref="NotSupportedException">REST API does not support this operation</exception>
        public Task Delete(Model.Attachment attachment)
        {
            throw new NotSupportedException("The Redmine API doesn't support the removal of attachments");
        }

        /// <summary>
        /// Uploads and attachment to the server
        /// </summary>
        /// <param name="attachment"></param>
        /// <returns></returns>
        public async Task<ClientModel.Upload> Upload(Model.Attachment attachment)
        {
            // Only the contents and file name go to the server. Description, name and content type
            // are then copied onto the returned upload object, so they travel with it rather than
            // in the upload request.
            var upload = await _restClient.UploadFile(attachment.FileContents, attachment.FileName);
            upload.Description = attachment.Description;
            upload.FileName = attachment.FileName;
            upload.ContentType = attachment.FileType;

            return upload;
        }

        /// <summary>
        /// Gets an attachment as a stream
        /// </summary>
        /// <param name="attachmentId"></param>
        /// <returns></returns>
        public async Task<Stream> GetAsStream(int attachmentId)
        {
            // Two round trips: the metadata first, for its content URL, then the download. Both
            // calls are synchronous and block until they finish, and the MemoryStream holds the
            // whole file in memory.
            var attachment = (await _client).GetObject<global::Redmine.Net.Api.Types.Attachment>(attachmentId.ToString(), new NameValueCollection());
            return new MemoryStream((await _client).DownloadFile(attachment.ContentUrl));
        }

        /// <summary>
        /// Gets an attachment from server, the FileContents are not downloaded
        /// </summary>
        /// <param name="attachmentId"></param>
        /// <returns></returns>
        public async Task<Model.Attachment> Get(int attachmentId)
        {
            // Only metadata is mapped: FileContents stays unset, and FileContentUrl holds the link
            // GetAsStream downloads from. A missing CreatedOn becomes DateTime.Today, which is
            // midnight of the local date.
            var r = (await _client).GetObject<global::Redmine.Net.Api.Types.Attachment>(attachmentId.ToString(), new NameValueCollection());
            return new Model.Attachment
            {
                Description = r.Description,
                FileName = r.FileName,
                FileType = r.ContentType,
                FileContentUrl = r.ContentUrl,
                PostDate = r.CreatedOn.GetValueOrDefault(DateTime.Today)
            };
        }

        public async Task<IList<Model.Attachment>> GetProjectAttachments(string projectId)
        {
            // No request is made; the NotSupportedList placeholder is produced on the thread pool
            // and awaited.
            return await Task.Run(() => NotSupportedList<Model.Attachment>.GetEmpty());
        }
    }
}
