/*
 * Dialog view model for choosing users from a grid that shows an avatar and a name. The
 * constructor copies the rows into AvailableUsers, starts an avatar load for each row and creates
 * an empty SelectedUsers. A change in SelectedUsers' count re-raises CanSelectAndClose, so
 * confirming needs at least one selected user. SelectAndClose closes with true and Cancel with
 * false. GenerateColumns keeps Id, e-mail and role in the grid model but hides them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Evtalix.EasyProjects.Ui.ViewModels.Rows;
using Evtalix.Framework;
using Evtalix.Framework.Core;
using Evtalix.Framework.Extensions;
using Evtalix.Framework.Ui;
using Evtalix.Model;
using Evtalix.Services;

namespace Evtalix.EasyProjects.Ui.ViewModels.Dialogs
{
  public class SelectUserViewModel : GridViewModel<UserRow>
  {
    public SelectUserViewModel(IList<UserRow> availableUsers)
    {
      if (availableUsers == null)
        throw new ArgumentNullException("availableUsers");
      AvailableUsers = availableUsers.ToBindableList();

      // Each avatar load is started without the constructor waiting for it, so the dialog can show
      // rows before their images arrive.
      AvailableUsers.ForEach(async x => {
        await x.EnsureLoadAvatar();
      });
      this.SelectedUsers = new BindableCollection<UserRow>();

      // Watches only the collection created above and is disposed with Handlers; a collection
      // assigned later through the SelectedUsers setter is not watched by this handler.
      this.SelectedUsers.IfChanged(x => x.Count)
          .Do(() => {
            NotifyOfPropertyChange(() => CanSelectAndClose);
          }).DisposeWith(Handlers);
    }
    private BindableCollection<UserRow> _selectedUsers;
    public BindableCollection<UserRow> SelectedUsers
    {
      get => _selectedUsers;
      set {
        if (Equals(SelectedUsers, value))
          return;
        _selectedUsers = value;
        OnPropertyChanged(() => CanSelectAndClose);
        OnPropertyChanged(() => SelectedUsers);
      }
    }
    private BindableCollection<UserRow> _availableUsers;
    public BindableCollection<UserRow> AvailableUsers
    {
      get => _availableUsers;
      set {
        if (Equals(AvailableUsers, value))
          return;
        _availableUsers = value;
        OnPropertyChanged(() => AvailableUsers);
      }
    }
    protected override void OnModelBind()
    {
      base.OnModelBind();
    }
    public bool CanSelectAndClose
    {
      get { 
        // True for one or more selected users and false for zero.
        return (SelectedUsers.Count > 0)? true : false;
      }
    }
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
      // main
      AddColumnFor(m => m.Id)
        .Hide();
      AddColumnFor(m => m.EMail)
        .Hide();
      AddColumnFor(m => m.RoleName)
        .Hide();
      // UserImage is rendered as an avatar in a 40-wide column with an empty header, placed before
      // Name, which sorts ascending.
      AddColumnFor(m => m.UserImage, model => { model.AsAvatar();})
        .SetWidth(40)
        .Header = "";
      AddColumnFor(m => m.Name).SortBy(SortOrder.Ascending);
    }
  }
}
