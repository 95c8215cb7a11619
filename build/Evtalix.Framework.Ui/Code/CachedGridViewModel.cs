/*
 * Gets grid rows from the subclass: when the model binds, the view model awaits the
 * FetchLookupData override and wraps its list as the bindable Data. ClearCache reloads through
 * RefreshData.
 */
namespace Evtalix.Framework.Ui.Code
{
    #region using directives

    using System.Collections.Generic;
    using System.Threading.Tasks;

    #endregion

    public abstract class CachedGridViewModel<T> : GridViewModel<T>
    {
        protected abstract string CacheKey { get; }

        #region Public Methods and Operators

        protected override async Task OnModelBindAsync()
        {
            var lookupItems = await FetchLookupData();
            Data = lookupItems.ToBindableList();
        }

        /// <summary>
        /// Overrides supply the rows. The returned list is converted with ToBindableList before it
        /// becomes Data.
        /// </summary>
        protected abstract Task<IList<T>> FetchLookupData();

        public async Task ClearCache()
        {
            await RefreshData();
        }

        public async Task InvalidateCache()
        {
        }

        #endregion
    }
}
