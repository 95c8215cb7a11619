// Stand-in for ReactiveUI 4.x: ReactiveObject, with RaiseAndSetIfChanged and RaisePropertyChanged taking property expressions.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;

namespace ReactiveUI
{
    /// <summary>An object whose property changes can be observed.</summary>
    public interface IReactiveNotifyPropertyChanged : INotifyPropertyChanged
    {
    }

    /// <summary>
    /// Only PropertyChanged is raised here; ReactiveUI's ReactiveObject also raises
    /// PropertyChanging and publishes Changing and Changed observables, which this stub does not
    /// have.
    /// </summary>
    public class ReactiveObject : IReactiveNotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        internal void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public static class ReactiveObjectExtensions
    {
        /// <summary>
        /// Stores newValue in the property's backing field, named "_" + the property's name, and
        /// raises PropertyChanged when the value differs from the stored one.
        /// </summary>
        public static TRet RaiseAndSetIfChanged<TObj, TRet>(this TObj This, Expression<Func<TObj, TRet>> property, TRet newValue)
            where TObj : ReactiveObject
        {
            var name = Expressions.MemberName(property);
            var field = BackingField(This.GetType(), "_" + name);
            if (EqualityComparer<TRet>.Default.Equals((TRet)field.GetValue(This), newValue))
                return newValue;

            field.SetValue(This, newValue);
            This.RaisePropertyChanged(name);
            return newValue;
        }

        public static void RaisePropertyChanged<TObj, TRet>(this TObj This, Expression<Func<TObj, TRet>> property)
            where TObj : ReactiveObject
        {
            This.RaisePropertyChanged(Expressions.MemberName(property));
        }

        private static FieldInfo BackingField(Type type, string name)
        {
            for (var current = type; current != null; current = current.BaseType)
            {
                var field = current.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (field != null) return field;
            }

            throw new InvalidOperationException(type + " has no backing field " + name + ".");
        }
    }

    internal static class Expressions
    {
        internal static string MemberName(LambdaExpression expression)
        {
            var body = expression.Body is UnaryExpression unary ? unary.Operand : expression.Body;
            return ((MemberExpression)body).Member.Name;
        }
    }
}
