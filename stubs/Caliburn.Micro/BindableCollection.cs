// Stand-in for Caliburn.Micro 2.x: BindableCollection<T>, an observable collection.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Caliburn.Micro
{
    public class BindableCollection<T> : ObservableCollection<T>
    {
        public BindableCollection() { }

        public BindableCollection(IEnumerable<T> collection) : base(collection) { }
    }
}
