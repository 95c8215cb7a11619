// Stand-in for Caliburn.Micro 2.x: BindableCollection<T>, an observable collection changed on the UI thread.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Caliburn.Micro
{
    /// <summary>
    /// Every change runs on the UI thread through the platform provider, so views bound to it may be
    /// fed from any thread. AddRange and RemoveRange raise one Reset for the whole range.
    /// </summary>
    public class BindableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Caliburn.Micro exposes this switch as the public IsNotifying property, so callers can
        /// silence single changes too; here it is private and only the range methods set it.
        /// </summary>
        private bool _quiet;

        public BindableCollection() { }

        public BindableCollection(IEnumerable<T> collection) : base(collection) { }

        public void AddRange(IEnumerable<T> items) => ChangeRange(items, x => base.InsertItem(Count, x));

        public void RemoveRange(IEnumerable<T> items) => ChangeRange(items, x =>
        {
            var index = IndexOf(x);
            if (index >= 0) base.RemoveItem(index);
        });

        private void ChangeRange(IEnumerable<T> items, System.Action<T> change)
        {
            var list = items.ToList();
            PlatformProvider.Current.OnUIThread(() =>
            {
                _quiet = true;
                try
                {
                    list.ForEach(change);
                }
                finally
                {
                    _quiet = false;
                }

                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
                OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            });
        }

        protected override void InsertItem(int index, T item) => PlatformProvider.Current.OnUIThread(() => base.InsertItem(index, item));

        protected override void SetItem(int index, T item) => PlatformProvider.Current.OnUIThread(() => base.SetItem(index, item));

        protected override void RemoveItem(int index) => PlatformProvider.Current.OnUIThread(() => base.RemoveItem(index));

        protected override void MoveItem(int oldIndex, int newIndex) => PlatformProvider.Current.OnUIThread(() => base.MoveItem(oldIndex, newIndex));

        protected override void ClearItems() => PlatformProvider.Current.OnUIThread(() => base.ClearItems());

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (!_quiet) base.OnPropertyChanged(e);
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!_quiet) base.OnCollectionChanged(e);
        }
    }
}
