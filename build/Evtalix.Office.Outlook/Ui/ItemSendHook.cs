/*
 * Once the app has initialized, hooks Outlook's item-send event so that a sent mail linked to a
 * task can update that task. Depending on ConvertToSettings, the mail is saved to a file and added
 * as an attachment, and the reply part of its body becomes a new note. Both settings objects are
 * loaded once in Handle, which is also the only place the send handler is subscribed, so later
 * setting changes are not seen. Mail data is read synchronously on send, and the server update
 * then runs asynchronously through the connection factory, with errors handled as non-critical.
 */
using System;
using Autofac;
using Caliburn.Micro;
using Evtalix.Framework;
using Microsoft.Office.Tools.Outlook;
using NLog;
using System.IO;
using System.Threading.Tasks;
using Evtalix;
using Evtalix.Framework.Events;
using Evtalix.Framework.Settings;
using Evtalix.Model;
using Evtalix.Office.Outlook.Repositories;
using Evtalix.Services;
using Evtalix.Services.Ui.Events;
using Evtalix.Office.Common.Services;

namespace Evtalix.Office.Outlook.Ui
{
    public partial class ItemSendHook : IHandle<AppInitialized>
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ISettingsProvider _settingsProvider;
        private readonly OutlookConnection _outlookConnection;
        private readonly System.Func<Task<IConnection>> _connection;
        private readonly OutlookService _outlookService;
        private static readonly Logger _logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Null until Handle loads it. The send handler can rely on it because it is subscribed
        /// only after loading.
        /// </summary>
        Evtalix.Framework.Settings.ClientSettings _clientSettings;
        Framework.Settings.ConvertToSettings _convertToSettings;

        public ItemSendHook(IEventAggregator eventAggregator, ISettingsProvider settingsProvider, OutlookConnection outlookConnection, OlApplicationWrapper olApp, OutlookService outlookService, System.Func<Task<IConnection>> connection)
        {
            _eventAggregator = eventAggregator;
            _settingsProvider = settingsProvider;
            _outlookConnection = outlookConnection;
            _olApp = olApp;
            _outlookService = outlookService;
            _connection = connection;
        }

        public void Handle(AppInitialized message)
        {
            _logger.Debug("ItemSendHook start");

            _clientSettings = _settingsProvider.LoadSettings<ClientSettings>();
            _convertToSettings = _settingsProvider.LoadSettings<ConvertToSettings>();

            _olApp.ItemSend += _olApp_ItemSend;
        }

        void _olApp_ItemSend(object sender, Office.Outlook.MailItemWrapper mailItemWrapper)
        {
            if (mailItemWrapper == null || _clientSettings.IsNotConfigured)
            {
                return;
            }

            // With both options off there is nothing to add to the task.
            if (!_convertToSettings.AddEmailAsAttachmentWhenReply && !_convertToSettings.AddPartBodyAsNewNoteWhenReply)
            {
                return;
            }

            try
            {
                // Mails not linked to a task give no id and are skipped.
                int? taskId = MailItemLink.GetLinkedId(mailItemWrapper.Item);

                if (!taskId.HasValue) return;

                // Body, subject and file are taken from the mail here, before the asynchronous
                // update starts.
                var body = _convertToSettings.AddPartBodyAsNewNoteWhenReply ? mailItemWrapper.Body : string.Empty;
                var escapedSubject = _convertToSettings.AddEmailAsAttachmentWhenReply ? mailItemWrapper.Subject.EscapeForFileName() : string.Empty;
                // The mail is saved to a file named after its escaped subject. The async part
                // reads it back into the attachment's bytes.
                var filePath = _convertToSettings.AddEmailAsAttachmentWhenReply ? MailItemLink.SaveToFile(mailItemWrapper.Item, escapedSubject) : string.Empty;

                _logger.DoAndHandleAsNonCriticalException(
                    async () =>
                    {
                        var con = await _connection.Invoke();
                        var activity = await con.Ui.GetActivityDetails(taskId.Value.ToStringId());
                        if (_convertToSettings.AddEmailAsAttachmentWhenReply)
                        {
                            var bytes = File.ReadAllBytes(filePath);
                            var attach = new Attachment
                            {
                                FileName = Path.GetFileName(filePath)
                                ,
                                PostDate = DateTime.Now,
                                FileContents = bytes
                                ,
                                UserName = con.AccountInfo?.CurrentUser?.Name
                            };
                            attach.TaskId = activity.Activity.Id;
                            attach.IsNew = true;
                            attach.FileLength = bytes.Length;
                            // If AttachsToSubmit is null, the attachment is not added.
                            activity.AttachsToSubmit?.Add(attach);
                        }
                        if (_convertToSettings.AddPartBodyAsNewNoteWhenReply)
                        {
                            // Keeps only the text before the first "\nFrom: " (any case), which
                            // drops the quoted thread. For example, "Thanks\nFrom: ..." gives
                            // cutAt 6 and the note "Thanks". A match at index 0 keeps the whole
                            // body, and either result is truncated to 2000 characters.
                            var cutAt = body.IndexOf("\nFrom: ", StringComparison.InvariantCultureIgnoreCase);
                            activity.NewNote = cutAt > 0 ? body.Substring(0, cutAt).Truncate(2000) : body.Truncate(2000);
                        }
                        // Sends the attachment and the note to the server in one update.
                        await activity.UpdateActivity();
                    }, "_olApp_ItemSend", false);
            }
            catch (Exception e)
            {
                _logger.Error(e, "An error while ItemSendHook do save.");
                // Errors raised before the async work starts are logged and rethrown to the send
                // event.
                throw;
            }
        }
    }
}
