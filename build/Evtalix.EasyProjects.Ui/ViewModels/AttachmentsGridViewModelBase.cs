using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Evtalix.Framework.Settings;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.ViewModels.Framework;
using Evtalix.Model;
using Evtalix.Resrces;
using Caliburn.Micro;
using Caliburn.Micro.Extras;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.EasyProjects.Ui.ViewModels
{
    /// <summary>
    /// Grid of the attachments of a task or a project: the saved ones read from the service, and
    /// the files added here (from a file dialog, a drop or a stream) that stay pending, marked new,
    /// until the owner submits them. The derived grid says where the attachments are read from,
    /// saved to and deleted.
    /// </summary>
    public abstract class AttachmentsGridViewModelBase<T> : CachedGridViewModel<T> where T : Attachment
    {
        private readonly Func<IOpenFileService> _openFileService;
        private readonly Func<ISaveFileSerivce> _saveFileService;

        protected AttachmentsGridViewModelBase()
        {
        }

        protected AttachmentsGridViewModelBase(Func<IOpenFileService> openFileService, Func<ISaveFileSerivce> saveFileService,
            IWindowManager windowManager, ISettingsProvider settingsProvider, IEventAggregator eventAggregator)
        {
            _openFileService = openFileService;
            _saveFileService = saveFileService;
            WindowManager = windowManager;
            SettingsProvider = settingsProvider;
            EventAggregator = eventAggregator;
            DisplayName = EpUiResx.AttachmentsGridViewModel_DisplayName;
        }

        /// <summary>
        /// The attachments added since the owner was last saved; they are shown after the saved
        /// ones each time the grid is bound again.
        /// </summary>
        public BindableCollection<T> PreAddedAttachments { get; } = new BindableCollection<T>();

        /// <summary>True while the owner is not saved yet: there is nothing to read from the service.</summary>
        protected abstract bool IsNew { get; }

        protected abstract T CreateNewInstance();

        protected abstract Task<IEnumerable<T>> GetAttachments();

        protected abstract Task<Stream> GetAttachmentAsStream(T attachment);

        protected abstract Task OnDeleteAttachmentFromServer(T attachment);

        protected override async Task<IList<T>> FetchLookupData()
        {
            var saved = IsNew ? Enumerable.Empty<T>() : await GetAttachments();
            return saved.Concat(PreAddedAttachments).ToList();
        }

        /// <summary>A new attachment holding the file's name, type, length and contents.</summary>
        protected virtual T loadAttachmentFromFile(FileInfo file)
        {
            var attachment = CreateNewInstance();
            attachment.FileName = file.Name;
            attachment.FileType = file.Extension.TrimStart('.');
            attachment.FileContents = File.ReadAllBytes(file.FullName);
            attachment.FileLength = attachment.FileContents.LongLength;
            attachment.PostDate = DateTime.Now;
            attachment.IsNew = true;
            var contents = attachment.FileContents;
            attachment.GetAsStream = () => Task.FromResult<Stream>(new MemoryStream(contents, false));
            return attachment;
        }

        /// <summary>Asks for files and adds each of them.</summary>
        public void AddAttachment()
        {
            var dialog = _openFileService();
            dialog.IsMultiSelect = true;
            if (!dialog.DetermineFile())
                return;

            foreach (var fileName in dialog.FileNames)
                AddAttachmentFromFile(fileName, false);
        }

        public void AddAttachmentFromFile(string fileName) => AddAttachmentFromFile(fileName, false);

        /// <summary>
        /// Adds the file as a pending attachment. With queueOnly the grid shows it at its next
        /// refresh (RefreshCache), else at once.
        /// </summary>
        public T AddAttachmentFromFile(string fileName, bool queueOnly)
        {
            var attachment = loadAttachmentFromFile(new FileInfo(fileName));
            Add(attachment, queueOnly);
            return attachment;
        }

        /// <summary>Adds the stream's contents, under the name given, as a pending attachment.</summary>
        public T AddAttachmentFromStream(string fileName, Stream stream, bool queueOnly)
        {
            var contents = new MemoryStream();
            stream.CopyTo(contents);
            var attachment = CreateNewInstance();
            attachment.FileName = fileName;
            attachment.FileType = Path.GetExtension(fileName).TrimStart('.');
            attachment.FileContents = contents.ToArray();
            attachment.FileLength = attachment.FileContents.LongLength;
            attachment.PostDate = DateTime.Now;
            attachment.IsNew = true;
            var bytes = attachment.FileContents;
            attachment.GetAsStream = () => Task.FromResult<Stream>(new MemoryStream(bytes, false));
            Add(attachment, queueOnly);
            return attachment;
        }

        /// <summary>
        /// Adds the files dropped on the editor (the drop's DragEventArgs; typed EventArgs so that this
        /// class loads without WPF) and gives back their names.
        /// </summary>
        public IEnumerable<string> AddAttachmentFromDragFile(EventArgs args)
        {
            if (!(((DragEventArgs)args).Data.GetData(DataFormats.FileDrop, true) is string[] fileNames))
                return Enumerable.Empty<string>();

            return fileNames.Select(x => AddAttachmentFromFile(x, false).FileName).ToList();
        }

        private void Add(T attachment, bool queueOnly)
        {
            PreAddedAttachments.Add(attachment);
            if (!queueOnly)
                Data.Add(attachment);
            IsDataChanged = true;
        }

        public void ClearPreAddedAttachments()
        {
            PreAddedAttachments.Clear();
        }

        /// <summary>The attachments not saved yet, those shown and those only queued.</summary>
        public List<Attachment> GetAttachmentsToSubmit()
        {
            return Data.Where(x => x.IsNew).Concat(PreAddedAttachments).Distinct().Cast<Attachment>().ToList();
        }

        public Task RefreshCache() => RefreshData();

        /// <summary>
        /// Removes the selected attachment after asking; a saved one is deleted from the service
        /// first.
        /// </summary>
        public async Task DeleteAttachment()
        {
            var attachment = SelectedItem;
            if (attachment == null)
                return;

            var answer = WindowManager.ShowDialog(new ConfirmationBoxViewModel
            {
                Title = EpUiResx.ConfirmationBox_DeleteAttachment_Title,
                Message = EpUiResx.ConfirmationBox_DeleteAttachment_Message
            });
            if (answer != true)
                return;

            if (!attachment.IsNew)
            {
                await OnDeleteAttachmentFromServer(attachment);
                await InvalidateCache();
            }

            PreAddedAttachments.Remove(attachment);
            Data.Remove(attachment);
        }

        /// <summary>
        /// Asks for a file in the folder to save to and writes every attachment there under its
        /// own name. Gives the folder, or null when the user cancels.
        /// </summary>
        public string SaveAll()
        {
            var dialog = _saveFileService();
            dialog.Filter = "All files|*.*";
            if (!dialog.DetermineFile())
                return null;

            var folder = Path.GetDirectoryName(dialog.SafeFileName);
            foreach (var attachment in Data.ToList())
            {
                using (var source = Task.Run(() => GetAttachmentAsStream(attachment)).GetAwaiter().GetResult())
                using (var target = File.Create(Path.Combine(folder, Path.GetFileName(attachment.FileName))))
                    source.CopyTo(target);
            }

            return folder;
        }

        /// <summary>
        /// The file name in a shell FILEGROUPDESCRIPTOR (ANSI), as an Outlook attachment dragged
        /// out of a mail carries it: a 4-byte count, then per file 72 bytes of flags, sizes and
        /// times before its zero-ended name.
        /// </summary>
        public static string GetFileNameByFileGroupDescriptor(Stream descriptor)
        {
            var bytes = new byte[descriptor.Length];
            descriptor.Read(bytes, 0, bytes.Length);
            const int nameOffset = 4 + 72;
            var end = Array.IndexOf(bytes, (byte)0, nameOffset);
            return Encoding.Default.GetString(bytes, nameOffset, (end < 0 ? bytes.Length : end) - nameOffset);
        }

        /// <summary>The stream of the "FileContents" drop data (a stream, or the bytes).</summary>
        public static Stream GetStreamByFileContents(object fileContents)
        {
            switch (fileContents)
            {
                case Stream stream:
                    return stream;
                case byte[] bytes:
                    return new MemoryStream(bytes);
                default:
                    throw new ArgumentException("The dropped file contents are not a stream.", nameof(fileContents));
            }
        }
    }
}
