/*
 * Backs a description editor whose format (MarkDown, Textile, HTML or RichText) comes from the
 * connection metadata or from saved UI settings. On initialize it finds the attachments grid of a
 * parent task or project view, mirrors that grid's Data into Attachments, and routes file drops to
 * the grid's attachment import. On model bind it settles the editor format and starts marking the
 * view model as changed whenever Description changes outside data binding. SelectTextEditor writes
 * format changes back to the UI settings, so the last choice is loaded the next time this view
 * model initializes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Evtalix.EasyProjects.Ui.Settings;
using Evtalix.EasyProjects.Ui.ViewModels;
using Evtalix.EasyProjects.Ui.ViewModels.ProjectView;
using Evtalix.EasyProjects.Ui.ViewModels.TaskView;
using Evtalix.Framework;
using Evtalix.Framework.Extensions;
using Evtalix.Framework.Ui;
using Evtalix.Framework.Ui.Code;
using Evtalix.Model;
using Evtalix.Framework.Core;

namespace Evtalix.Services.Ui.ViewModels
{
    public class RichTextDescriptionViewModel : UiViewModelBase
    {
        private readonly IWebBrowserService _webBrowserService;
        private ICommand _addAttachmentFromFileCommand;
        private bool _isNew;
        private bool _isEditBoxFocused;
        private string _description;
        private int? _maxLength;
        private IList<IRichTextInlineSource> _attachments;
        
        public ICommand AddAttachmentFromFileCommand
        {
            get => _addAttachmentFromFileCommand;
            set
            {
                if (Equals(_addAttachmentFromFileCommand, value)) return;
                _addAttachmentFromFileCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AddAttachmentFromFileCommand)));
            }
        }

        public bool IsNew {
            get => _isNew;
            set
            {
                if (_isNew == value) return;
                _isNew = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsNew)));
            }
        }

        public bool IsEditBoxFocused {
            get => _isEditBoxFocused;
            set
            {
                if (_isEditBoxFocused == value) return;
                _isEditBoxFocused = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsEditBoxFocused)));
            }
        }

        public override string Description  {
            get => _description;
            set
            {
                if(string.Equals(_description, value)) return;
                _description = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Description)));
            }
        }

        public int? MaxLength {
            get => _maxLength;
            set
            {
                if(Equals(MaxLength, value)) return;
                _maxLength = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(MaxLength)));
            }
        }

        /// <summary>
        /// Starts at the raw value -1 instead of the enum default, so the first assignment of a
        /// zero-valued member still counts as a change and raises the notification.
        /// </summary>
        private TypeOfRichText _typeOfRichText = (TypeOfRichText)(-1);

        public TypeOfRichText TypeOfRichText {
            get => _typeOfRichText;
            set
            {
                if(_typeOfRichText == value) return;
                _typeOfRichText = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(TypeOfRichText)));
            }
        }

        public IList<IRichTextInlineSource> Attachments {
            get => _attachments;
            set
            {
                if (Equals(Attachments, value)) return;
                _attachments = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Attachments)));
            }
        }

        private bool _bypassDescriptionChanged = true;

        /// <summary>
        /// This constructor leaves the browser service unset, so Readmore relies on the instance
        /// having been built with the other constructor.
        /// </summary>
        public RichTextDescriptionViewModel() : base(true)
        {
            
        }

        public RichTextDescriptionViewModel(IWebBrowserService webBrowserService)
        {
            _webBrowserService = webBrowserService;
        }

        protected override void InitOnDesign()
        {
            base.InitOnDesign();
            TypeOfRichText = TypeOfRichText.MarkDown;
        }

        protected override void OnInitialize()
        {
            // A task parent is searched among its tabs for the first attachments grid, and a
            // project parent's grid is used when that yields nothing. Any other parent gives null,
            // which leaves both Attachments and the drop command unset.
            var attachGridVm = (Parent as TaskDetailsViewModel)?.Tabs.OfType<AttachmentsGridViewModelBase<Attachment>>().FirstOrDefault() ?? (Parent as ProjectDetailsViewModel)?.AttachmentsGridViewModel;

            if (attachGridVm != null)
            {
                // Each change of the grid's Data replaces Attachments with a new list of the same
                // items typed as inline sources, so the editor can reference them. The
                // subscription ends when Handlers is disposed.
                attachGridVm.IfChanged(p => p.Data)
                    .Do(v => Attachments = v.Data.Cast<IRichTextInlineSource>().ToList())
                    .DisposeWith(Handlers);

                // A dropped file is handed to the grid, and the file names the grid reports as
                // added are written back onto the event args for the editor.
                AddAttachmentFromFileCommand = new DelegateCommand<FileDropEventArgs>(args =>
                {
                    args.AddedFileNames = attachGridVm.AddAttachmentFromDragFile(args.DragEventArgs);
                });
            }

            // The saved format is applied before base initialization, and OnModelBind may still
            // override it from the connection metadata.
            TypeOfRichText = SettingsProvider.LoadSettings<UiSettings>().TypeOfRichText;
            
            base.OnInitialize();
        }
        
        
        /// <summary>
        /// True only when there is a parent that is itself binding data. The cast assumes that any
        /// parent is a ViewModelBase.
        /// </summary>
        public bool ParentIsDataBinding => HasParent && ((ViewModelBase)(object)Parent).IsDataBinding;

        protected override void OnModelBind()
        {
            // A forced description format picks the editor of that format; with Any, the rich
            // text editor is chosen only when no editor is chosen yet.
            if (Ui.Metadata.DesctiptionFormat == DesctiptionFormat.ForceMarkDown) SelectTextEditor(TypeOfRichText.MarkDown);
            else if (Ui.Metadata.DesctiptionFormat == DesctiptionFormat.ForceTextile) SelectTextEditor(TypeOfRichText.Textile);
            else if (Ui.Metadata.DesctiptionFormat == DesctiptionFormat.ForceHtml) SelectTextEditor(TypeOfRichText.HTML);
            else if (Ui.Metadata.DesctiptionFormat == DesctiptionFormat.ForceText) SelectTextEditor(TypeOfRichText.RichText);
            else if (TypeOfRichText == TypeOfRichText.None &&
                     Ui.Metadata.DesctiptionFormat == DesctiptionFormat.Any)
                SelectTextEditor(TypeOfRichText.RichText);

            // Edits made while this view model or its parent is loading data are ignored, so only
            // user edits set IsDataChanged.
            this.IfChanged(p => p.Description)
                .Do(() =>
                {
                    if(IsDataBinding || ParentIsDataBinding) return;
                    IsDataChanged = true;
                })
                .DisposeWith(Handlers);
        }
        
        /// <summary>
        /// The property and the stored setting change only when the format differs, so repeating
        /// the current format writes no settings.
        /// </summary>
        public void SelectTextEditor(TypeOfRichText typeOfRichText)
        {
            if (TypeOfRichText != typeOfRichText)
            {
                TypeOfRichText = typeOfRichText;
                SettingsProvider.UpdateSettings<UiSettings>(x => x.TypeOfRichText = typeOfRichText);
            }
        }
        
        public void Readmore()
        {
            _webBrowserService.Open(ProductLinks.RichText);
        }

        /// <summary>
        /// Setting false and then true produces a change even when the box already counts as
        /// focused, so a bound view receives a fresh true and can focus the box again.
        /// </summary>
        public void SetFocus()
        {
            IsEditBoxFocused = false;
            IsEditBoxFocused = true;
        }
    }
}
