/*
 * Dialog that lets the user pick one or more project members from a grid of the members passed in.
 * The confirm action is enabled only while at least one member is selected, and the dialog closes
 * with true on confirm and false on cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Evtalix.EasyProjects.Ui.ViewModels.Rows;
using Evtalix.Framework;
using Evtalix.Framework.Extensions;
using Evtalix.Framework.Ui;

namespace Evtalix.EasyProjects.Ui.ViewModels.Dialogs
{
    public class SelectProjectMemberViewModel : GridViewModel<ProjectMemberRow>
    {
        private BindableCollection<ProjectMemberRow> selectedMembers;
        private BindableCollection<ProjectMemberRow> availableMembers;

        /// <summary>
        /// A null list is rejected here because the grid is bound directly to the copy made from
        /// it.
        /// </summary>
        public SelectProjectMemberViewModel(IList<ProjectMemberRow> availableMembers)
        {
            if (availableMembers == null)
            {
                throw new ArgumentNullException(nameof(availableMembers));
            }

            AvailableMembers = availableMembers.ToBindableList();
            SelectedMembers = new BindableCollection<ProjectMemberRow>();
            // The Count watcher refreshes CanSelectAndClose whenever members are added to or
            // removed from the selection, and it is disposed together with the view model's
            // Handlers.
            SelectedMembers
                .IfChanged(a => a.Count).Do(() => NotifyOfPropertyChange(() => CanSelectAndClose))
                .DisposeWith(Handlers);
        }

        public BindableCollection<ProjectMemberRow> SelectedMembers
        {
            get => selectedMembers;
            set
            {
                if (Equals(SelectedMembers, value)) return;
                selectedMembers = value;
                // Replacing the collection can change the count, so the confirm state is raised
                // along with the property itself.
                OnPropertyChanged(() => CanSelectAndClose); OnPropertyChanged(() => SelectedMembers);
            }
        }

        public BindableCollection<ProjectMemberRow> AvailableMembers
        {
            get => availableMembers;
            set
            {
                if (Equals(AvailableMembers, value)) return;
                availableMembers = value;
                OnPropertyChanged(() => AvailableMembers);
            }
        }

        public bool CanSelectAndClose => SelectedMembers.Count > 0;

        public void SelectAndClose()
        {
            TryClose(true);
        }

        public void Cancel()
        {
            TryClose(false);
        }

        protected override void GenerateColumns(ICollection<GridColumnModel> columns)
        {
            base.GenerateColumns(columns);

            // Id is kept as a hidden column, the avatar gets a narrow column with no header, and
            // rows start sorted by user name in ascending order.
            AddColumnFor(m => m.Id).Hide();

            AddColumnFor(m => m.UserImage, model => model.AsAvatar())
                .SetWidth(40).Header = "";

            AddColumnFor(m => m.UserName)
                .SortBy(SortOrder.Ascending);

            AddColumnFor(m => m.RoleName);
        }
    }
}
