// Stand-in for Caliburn.Micro 2.x: the conductors (Conductor<T>.Collection.AllActive and .OneActive) and their bases.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Caliburn.Micro
{
    /// <summary>A screen that owns child items, activating and closing them with itself.</summary>
    public abstract class ConductorBase<T> : Screen, IConductor where T : class
    {
        private readonly BindableCollection<T> _items = new BindableCollection<T>();

        protected ConductorBase()
        {
            // Every item put in the collection, by whatever path, gets this conductor as parent.
            _items.CollectionChanged += (sender, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Reset)
                    _items.OfType<Screen>().Where(x => x.Parent != this).Apply(x => x.Parent = this);
                else
                    e.NewItems?.OfType<Screen>().Apply(x => x.Parent = this);
            };
        }

        public BindableCollection<T> Items => _items;

        public IEnumerable<T> GetChildren() => _items;

        public abstract void ActivateItem(T item);

        internal abstract void DeactivateItem(T item, bool close);

        void IConductor.CloseItem(object item) => DeactivateItem((T)item, true);

        /// <summary>Adds the item when it is not held yet.</summary>
        protected virtual T EnsureItem(T newItem)
        {
            if (newItem != null && !_items.Contains(newItem))
                _items.Add(newItem);
            return newItem;
        }
    }

    /// <summary>A conductor with one active item at a time.</summary>
    public abstract class ConductorBaseWithActiveItem<T> : ConductorBase<T> where T : class
    {
        private T _activeItem;

        public T ActiveItem
        {
            get => _activeItem;
            set => ActivateItem(value);
        }

        /// <summary>
        /// Unlike Caliburn.Micro, no ActivationProcessed event is raised after the switch, because
        /// this stub has no such event.
        /// </summary>
        private protected void ChangeActiveItem(T newItem, bool closePrevious)
        {
            (_activeItem as IScreen)?.Deactivate(closePrevious);
            newItem = EnsureItem(newItem);
            if (IsActive)
                (newItem as IScreen)?.Activate();
            _activeItem = newItem;
            NotifyOfPropertyChange(nameof(ActiveItem));
        }
    }

    public static class Conductor<T> where T : class
    {
        public static class Collection
        {
            /// <summary>Keeps every item active while the conductor is active.</summary>
            public class AllActive : ConductorBase<T>
            {
                public override void ActivateItem(T item)
                {
                    if (item == null) return;
                    item = EnsureItem(item);
                    if (IsActive)
                        (item as IScreen)?.Activate();
                }

                /// <summary>
                /// Closing removes the item at once. Caliburn.Micro first asks its close strategy,
                /// so there an item whose CanClose says no stays open.
                /// </summary>
                internal override void DeactivateItem(T item, bool close)
                {
                    if (item == null) return;
                    (item as IScreen)?.Deactivate(close);
                    if (close)
                        Items.Remove(item);
                }

                protected override void OnActivate()
                {
                    Items.OfType<IScreen>().ToList().Apply(x => x.Activate());
                }

                protected override void OnDeactivate(bool close)
                {
                    Items.OfType<IScreen>().ToList().Apply(x => x.Deactivate(close));
                    if (close)
                        Items.Clear();
                }
            }

            /// <summary>Keeps one item active; closing the active item activates a neighbour.</summary>
            public class OneActive : ConductorBaseWithActiveItem<T>
            {
                public override void ActivateItem(T item)
                {
                    if (item != null && Equals(item, ActiveItem))
                    {
                        if (IsActive)
                            (item as IScreen)?.Activate();
                        return;
                    }

                    ChangeActiveItem(item, false);
                }

                /// <summary>
                /// As in AllActive, closing skips the close strategy and CanClose check that
                /// Caliburn.Micro runs first, so the item is closed and the active item changes
                /// whatever the item answers.
                /// </summary>
                internal override void DeactivateItem(T item, bool close)
                {
                    if (item == null) return;
                    if (!close)
                    {
                        (item as IScreen)?.Deactivate(false);
                        return;
                    }

                    if (Equals(item, ActiveItem))
                    {
                        var index = Items.IndexOf(item);
                        var next = index > 0 ? Items[index - 1] : Items.Count > index + 1 ? Items[index + 1] : null;
                        ChangeActiveItem(next, true);
                    }
                    else
                    {
                        (item as IScreen)?.Deactivate(true);
                    }

                    Items.Remove(item);
                }

                protected override void OnActivate()
                {
                    (ActiveItem as IScreen)?.Activate();
                }

                protected override void OnDeactivate(bool close)
                {
                    if (!close)
                    {
                        (ActiveItem as IScreen)?.Deactivate(false);
                        return;
                    }

                    Items.OfType<IScreen>().ToList().Apply(x => x.Deactivate(true));
                    Items.Clear();
                }
            }
        }
    }
}
