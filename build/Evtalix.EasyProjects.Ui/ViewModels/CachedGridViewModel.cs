using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading.Tasks;
using Evtalix.Framework;

namespace Evtalix.EasyProjects.Ui.ViewModels
{
    /// <summary>
    /// A view model bound to data that rarely changes. Prevents the repeated retrieval of very similar data.
    /// </summary>
    public abstract class CachedGridViewModel<T> : UiGridViewModel<T>
    {
        /// <summary>
        /// The key used to store the data in the cache.
        /// </summary>
        protected abstract string CacheKey { get; }

        /// <summary>
        /// The list must be an ObservableCollection for the cast to work; ToBindableList is relied
        /// on to produce one.
        /// </summary>
        protected override async Task OnModelBindAsync()
        {
            var lookUpData = await FetchLookupData();
            this.Data = lookUpData.ToBindableList();
            this.Data.CollectionChanged += OnDataChanged;
        }

        /// <summary>
        /// Reinitialize the view by invalidating the cache and retrieving the data again.
        /// </summary>
        public override async Task RefreshData()
        {
            await this.InvalidateCache();
            await base.RefreshData();
        }

        /// <summary>
        /// Same as RefreshData: invalidates and reloads.
        /// </summary>
        public async Task ClearCache()
        {
            await this.RefreshData();
        }

        public async Task InvalidateCache()
        {
        }

        /// <summary>
        /// Implementations return the full lookup list that becomes the grid data.
        /// </summary>
        protected abstract Task<IList<T>> FetchLookupData();

        private void OnDataChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Changes made while binding come from loading, not editing, and must not set
            // IsDataChanged.
            if (this.IsDataBinding)
            {
                return;
            }
            this.IsDataChanged = true;
        }
    }
}
