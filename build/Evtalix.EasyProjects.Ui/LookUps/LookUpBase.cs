using Evtalix.EasyProjects.Ui.ViewModels;
using Evtalix.Framework;
using Evtalix.Framework.Ui;
using Evtalix.Model;
using Evtalix.Model.Base;

using Caliburn.Micro;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace Evtalix.EasyProjects.Ui.LookUps
{
    /// <summary>
    /// Common base for lookup view models that fill a bindable list from an async source.
    /// Activating the view model starts a refresh. On model bind, the list is fetched, passed
    /// through ApplyFilter and replaced. An id given to SetDisplayValue that is not in the list
    /// becomes a stub item, re-added after each bind unless the fetched data now contains it.
    /// Derived classes supply FetchLookupData and may override filtering, cache clearing and stub
    /// creation.
    /// </summary>
    public abstract class LookUpBase<T> : UiViewModelBase, IDoNotBindWithParent where T : EntityBase, new()
    {
        #region Fields

        /// <summary>
        /// The last placeholder made by SetDisplayValue; it survives refreshes so the current
        /// selection keeps a display name.
        /// </summary>
        private T _stubItem;
        private BindableCollection<T> _lookupData;

        #endregion

        #region Constructors

        protected LookUpBase()
        {

        }

        #endregion

        #region Public Properties

        public BindableCollection<T> LookupData
        {
            get => _lookupData;
            set
            {
                if (Equals(LookupData, value))
                    return;

                _lookupData = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LookupData)));
            }
        }

       #endregion

        #region Overrides

        protected override void OnInitialize()
        {
            // Guarantees a non-null list before base initialization runs, so later Add calls have
            // a collection to work on.
            if (LookupData == null)
                LookupData = [];
            base.OnInitialize();
        }

        #endregion

        #region Public Methods & Commands

        public void SetDisplayValue(string id, string display)
        {
            if (LookupData == null)
                LookupData = [];

            // Example: id "7" with display "Alpha" on a list lacking id "7" adds the stub {Id "7",
            // Name "Alpha"}; an id failing IsNotEmptyId, or one already present, adds nothing.
            if (id.IsNotEmptyId() && !LookupData.Any(x => x.Id == id))
            {
                _stubItem = GetStubItem(id, display);
                LookupData.Add(_stubItem);
            }
        }

        public void SetValue(T val)
        {
            if (LookupData == null)
                LookupData = [];

            // Adds without checking for duplicates, unlike SetDisplayValue.
            LookupData.Add(val);
        }

        #endregion

        #region Overrides
        
        protected override async Task OnModelBindAsync()
        {
            // Where is deferred, so the filter runs again on each enumeration: once in
            // ToBindableList and once more in Any below.
            var data = (await FetchLookupData()).Where(ApplyFilter);
            // The whole collection is replaced, which drops any earlier stub or SetValue entries
            // until the stub check below.
            LookupData = data.ToBindableList();

            // The stub is appended only if the filtered data lacks its id, so a real fetched item
            // takes the placeholder's place.
            if (_stubItem is not null && !data.Any(x => x.Id == _stubItem.Id))
                LookupData.Add(_stubItem);
        }

        #endregion

        #region Public & Protected Methods

        /// <summary>
        /// Fetch lookup data
        /// </summary>
        public abstract Task<IList<T>> FetchLookupData();

        /// <summary>
        /// Allow derived to customise the lookup filtering.
        /// </summary>
        protected virtual bool ApplyFilter(T item) => true;

        /// <summary>
        /// Allow derived to clear cache.
        /// </summary>
        public virtual Task ClearCache() => RefreshData();

        /// <summary>
        /// Allow derived to provide their own stub item.
        /// </summary>
        /// <param name="id">Id.</param>
        /// <param name="name">Name.</param>
        protected virtual T GetStubItem(string id, string name) =>
            new() {Id = id, Name = name};

        #endregion

        protected override void OnActivate()
        {
            base.OnActivate();
            // Each activation starts a data refresh through the base class.
            BeginRefreshData();
        }
    }
}
