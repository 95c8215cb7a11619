// Stand-in for Caliburn.Micro 2.x: PropertyChangedBase, the change-notifying base of screens and models.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Caliburn.Micro
{
    /// <summary>Raises PropertyChanged by name or by a property expression, while IsNotifying is on.</summary>
    public class PropertyChangedBase : INotifyPropertyChangedEx
    {
        public PropertyChangedBase()
        {
            IsNotifying = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>While false, every notification is dropped.</summary>
        public bool IsNotifying { get; set; }

        /// <summary>Tells bindings that every property changed (an empty property name).</summary>
        public void Refresh()
        {
            NotifyOfPropertyChange(string.Empty);
        }

        public void NotifyOfPropertyChange([CallerMemberName] string propertyName = null)
        {
            if (IsNotifying)
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void NotifyOfPropertyChange<TProperty>(Expression<Func<TProperty>> property)
        {
            NotifyOfPropertyChange(NameOf(property));
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            NotifyOfPropertyChange(propertyName);
        }

        protected void OnPropertyChanged<TProperty>(Expression<Func<TProperty>> property)
        {
            NotifyOfPropertyChange(NameOf(property));
        }

        private static string NameOf(LambdaExpression property)
        {
            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            return ((MemberExpression)body).Member.Name;
        }
    }
}
