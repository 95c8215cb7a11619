// Stand-in for DevExpress WPF core, Utils and Mvvm: theme settings, layout serialization mode, the bindable base
// class and the behavior base class the project derives from.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media;

namespace DevExpress.Xpf.Core
{
    /// <summary>Theme settings. The stand-in draws plain WPF controls, so the names are only kept.</summary>
    public static class ThemeManager
    {
        public static string ApplicationThemeName { get; set; }

        public static bool EnableDefaultThemeLoading { get; set; } = true;
    }

    /// <summary>Named by an alias only; nothing calls it.</summary>
    public static class DXMessageBox { }

    public static class TreeExtensions
    {
        /// <summary>The topmost element above this one, through logical and then visual parents.</summary>
        public static FrameworkElement GetRootParent(this DependencyObject element)
        {
            FrameworkElement root = element as FrameworkElement;
            for (var parent = element; parent != null;
                 parent = LogicalTreeHelper.GetParent(parent) ?? (parent is Visual ? VisualTreeHelper.GetParent(parent) : null))
            {
                root = parent as FrameworkElement ?? root;
            }
            return root;
        }
    }
}

namespace DevExpress.Xpf.Core.Serialization
{
    public enum StoreLayoutMode { All }

    public static class DXSerializer
    {
        public static readonly DependencyProperty StoreLayoutModeProperty = DependencyProperty.RegisterAttached(
            "StoreLayoutMode", typeof(StoreLayoutMode), typeof(DXSerializer), new PropertyMetadata(StoreLayoutMode.All));

        public static void SetStoreLayoutMode(DependencyObject d, StoreLayoutMode value) => d.SetValue(StoreLayoutModeProperty, value);
    }
}

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }
}

namespace DevExpress.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged<T>(Expression<Func<T>> expression)
            => RaisePropertiesChanged(((MemberExpression)expression.Body).Member.Name);

        protected void RaisePropertiesChanged(params string[] propertyNames)
        {
            foreach (var name in propertyNames)
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        protected void RaisePropertyChanged(string propertyName) => RaisePropertiesChanged(propertyName);

        /// <summary>Stores value and raises the change of the property expression names, when it differs.</summary>
        protected bool SetProperty<T>(ref T storage, T value, Expression<Func<T>> expression)
        {
            if (Equals(storage, value)) return false;
            storage = value;
            RaisePropertyChanged(expression);
            return true;
        }
    }

    /// <summary>A view model with the change notification of BindableBase.</summary>
    public abstract class ViewModelBase : BindableBase
    {
    }
}

namespace DevExpress.Mvvm.UI.Interactivity
{
    /// <summary>Attaches to one object of type T; OnAttached and OnDetaching run on Attach and Detach.</summary>
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        public void Attach(T associatedObject)
        {
            AssociatedObject = associatedObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }
    }
}
