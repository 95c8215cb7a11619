/*
 * Dialog view model that shows a grid of teams and lets the user pick one or more before closing.
 * The constructor copies the given rows into AvailableTeams and starts an empty SelectedTeams. A
 * change in that collection's count re-raises CanSelectAndClose, so the confirm action is enabled
 * only while something is picked. SelectAndClose closes the dialog with true and Cancel closes it
 * with false.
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
  public class SelectTeamViewModel: GridViewModel<TeamsRow>
  {
    public SelectTeamViewModel(IList<TeamsRow> availableTeams)
    {
      if (availableTeams == null)
        throw new ArgumentNullException("availableTeams is null");
      AvailableTeams = availableTeams.ToBindableList();

      this.SelectedTeams = new BindableCollection<TeamsRow>();
      // Watches only the collection instance created on the line above, and the handler is
      // disposed along with Handlers; a collection assigned later through the setter is not
      // watched by it.
      this.SelectedTeams.IfChanged(x => x.Count)
          .Do(() => {
            NotifyOfPropertyChange(() => CanSelectAndClose);
          }).DisposeWith(Handlers);
    }
    private BindableCollection<TeamsRow> _selectedTeams;
    public BindableCollection<TeamsRow> SelectedTeams
    {
      get => _selectedTeams;
      set {
        if (Equals(SelectedTeams, value))
          return;
        _selectedTeams = value;
        OnPropertyChanged(() => CanSelectAndClose);
        OnPropertyChanged(() => SelectedTeams);
      }
    }
    private BindableCollection<TeamsRow> _availableTeams;
    public BindableCollection<TeamsRow> AvailableTeams
    {
      get => _availableTeams;
      set {
        if (Equals(AvailableTeams, value))
          return;
        _availableTeams = value;
        OnPropertyChanged(() => AvailableTeams);
      }
    }
    public bool CanSelectAndClose
    {
      get { 
        // True for one or more selected rows and false for zero, so an empty selection keeps the
        // confirm action disabled.
        return (SelectedTeams.Count > 0)? true : false;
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
      // Id is added as a hidden column, so only Name shows, and rows are sorted by Name ascending.
      AddColumnFor(m => m.Name)
        .SortBy(SortOrder.Ascending);
    }
  }
}
