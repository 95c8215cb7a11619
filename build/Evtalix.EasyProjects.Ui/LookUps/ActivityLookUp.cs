/*
 * Lookup list of task names, optionally narrowed to one project. Items come from the shared
 * activity-name cache, and LookUpBase passes them through ApplyFilter when it binds. ClearCache
 * invalidates that cache before running the base refresh.
 */
using Evtalix.EasyProjects.Ui.ViewModels;
using Evtalix.Framework;
using Evtalix.Model;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.EasyProjects.Ui.LookUps
{
    public class ActivityLookUp : LookUpBase<TaskNames>
    {
        #region Fields

        private int? _projectId;
        private bool _isProjectColumnVisible;

        #endregion

        #region Public Properties

        public int? ProjectId
        {
            get => _projectId;
            set
            {
                if (ProjectId == value)
                    return;

                _projectId = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ProjectId)));
            }
        }
        
        public bool IsProjectColumnVisible
        {
            get => _isProjectColumnVisible;
            set
            {
                if (_isProjectColumnVisible == value)
                    return;
                
                _isProjectColumnVisible = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsProjectColumnVisible)));
            }
        }

        #endregion

        #region Constructors

        public ActivityLookUp()
        {
            // The project column is shown by default.
            IsProjectColumnVisible = true;
        }

        #endregion

        #region Overrides of LookUpBase<TaskNames>

        public override Task<IList<TaskNames>> FetchLookupData()
        {
            return Ui.Cache.ActivityNames.All();
        }

        protected override bool ApplyFilter(TaskNames item)
        {
            // When ProjectId passes IsNotEmptyOrNullId, only items of that project are kept;
            // otherwise, e.g. with a null ProjectId, every item passes.
            if (ProjectId.IsNotEmptyOrNullId())
                return item.ProjectId == ProjectId;

            return true;
        }

        public override async Task ClearCache()
        {
            // The cache is invalidated first, so anything the base refresh fetches comes after the
            // invalidation.
            await Ui.Cache.ActivityNames.InvalidateCache();
            await base.ClearCache();
        }

        /// <summary>
        /// Builds the placeholder entry used for a selected id that is not in the fetched list.
        /// </summary>
        protected override TaskNames GetStubItem(string id, string name) =>
            new() {Id = id, Name = name};

        #endregion
    }
}
