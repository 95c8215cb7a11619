/*
 * Lookup of visible project names taken from the shared project-name cache. At model bind it reads
 * the service settings to decide whether the completed column is shown. TaskServiceSettings must
 * therefore be set before binding; the module's property autowiring fills it from the container.
 * ClearCache invalidates the cache before the base refresh.
 */
using Evtalix.EasyProjects.Ui.ViewModels;
using Evtalix.Framework;
using Evtalix.Framework.Settings;
using Evtalix.Model;
using Evtalix.Services;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.EasyProjects.Ui.LookUps
{
    public class ProjectLookUp : LookUpBase<ProjectNames>
    {
        #region Fields

        /// <summary>
        /// Backs TaskServiceSettings despite the different name.
        /// </summary>
        private ISettingsProvider<ServiceSettings> _projectServiceSettings;
        private bool _isCompletedColumnVisible;

        #endregion

        #region Properties

        public ISettingsProvider<ServiceSettings> TaskServiceSettings
        {
            get => _projectServiceSettings;
            set
            {
                if (Equals(TaskServiceSettings, value))
                    return;

                _projectServiceSettings = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(TaskServiceSettings)));
            }
        }

        public bool IsCompletedColumnVisible
        {
            get => _isCompletedColumnVisible;
            set
            {
                if (_isCompletedColumnVisible == value)
                    return;
                
                _isCompletedColumnVisible = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsCompletedColumnVisible)));
            }
        }


        #endregion

        #region Overrides of LookUpBase<ProjectNames>

        public override Task<IList<ProjectNames>> FetchLookupData()
        {
            return Ui.Cache.VisibleProjectsNames.All();
        }


        protected override void OnModelBind()
        {
            base.OnModelBind();

            // Runs after the base bind, so the column follows IsDisplayCompletedProjects each time
            // the model binds.
            var settings = TaskServiceSettings.Get();
            IsCompletedColumnVisible = settings.IsDisplayCompletedProjects; 
        }


        public override async Task ClearCache()
        {
            // Invalidation comes first so the base refresh follows it.
            await  Ui.Cache.VisibleProjectsNames.InvalidateCache();
            await base.ClearCache();
        }

        #endregion
    }
}
