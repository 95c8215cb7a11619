// Stand-in for ReactiveUI 4.x: property observation (ObservableForProperty, WhenAny, IObservedChange) and BindTo.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Reflection;

namespace ReactiveUI
{
    /// <summary>A property of a TSender that now has Value.</summary>
    public interface IObservedChange<TSender, TValue>
    {
        TValue Value { get; }
    }

    internal sealed class ObservedChange<TSender, TValue> : IObservedChange<TSender, TValue>
    {
        public ObservedChange(TValue value)
        {
            Value = value;
        }

        public TValue Value { get; }
    }

    /// <summary>Observation of a property of the sender itself (x => x.Property), for any object that notifies changes.</summary>
    public static class ObservationExtensions
    {
        /// <summary>Each later change of the property, with its new value.</summary>
        public static IObservable<IObservedChange<TSender, TValue>> ObservableForProperty<TSender, TValue>(this TSender This, Expression<Func<TSender, TValue>> property)
            where TSender : INotifyPropertyChanged
        {
            var name = Expressions.MemberName(property);
            var read = property.Compile();
            return Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(h => This.PropertyChanged += h, h => This.PropertyChanged -= h)
                .Where(x => string.IsNullOrEmpty(x.EventArgs.PropertyName) || x.EventArgs.PropertyName == name)
                .Select(x => (IObservedChange<TSender, TValue>)new ObservedChange<TSender, TValue>(read(This)));
        }

        /// <summary>The property now and after each change, mapped by selector.</summary>
        public static IObservable<TRet> WhenAny<TSender, TRet, T1>(this TSender This,
            Expression<Func<TSender, T1>> property1,
            Func<IObservedChange<TSender, T1>, TRet> selector)
            where TSender : INotifyPropertyChanged
        {
            return Now(This, property1).Select(selector);
        }

        /// <summary>The four properties now and after each change of any of them, mapped by selector.</summary>
        public static IObservable<TRet> WhenAny<TSender, TRet, T1, T2, T3, T4>(this TSender This,
            Expression<Func<TSender, T1>> property1,
            Expression<Func<TSender, T2>> property2,
            Expression<Func<TSender, T3>> property3,
            Expression<Func<TSender, T4>> property4,
            Func<IObservedChange<TSender, T1>, IObservedChange<TSender, T2>, IObservedChange<TSender, T3>, IObservedChange<TSender, T4>, TRet> selector)
            where TSender : INotifyPropertyChanged
        {
            return Observable.CombineLatest(Now(This, property1), Now(This, property2), Now(This, property3), Now(This, property4), selector);
        }

        private static IObservable<IObservedChange<TSender, TValue>> Now<TSender, TValue>(TSender sender, Expression<Func<TSender, TValue>> property)
            where TSender : INotifyPropertyChanged
        {
            return Observable.Defer(() => sender.ObservableForProperty(property)
                .StartWith(new ObservedChange<TSender, TValue>(property.Compile()(sender))));
        }

        /// <summary>Sets the target's property to every value the observable gives.</summary>
        public static IDisposable BindTo<TValue, TTarget>(this IObservable<TValue> This, TTarget target, Expression<Func<TTarget, TValue>> property)
        {
            var info = (PropertyInfo)((MemberExpression)property.Body).Member;
            return This.Subscribe(x => info.SetValue(target, x));
        }
    }
}
