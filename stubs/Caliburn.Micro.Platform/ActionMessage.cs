// Stand-in for Caliburn.Micro 2.x: ActionMessage, ActionExecutionContext and MessageBinder, which invoke a view-model method for an element's event.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;

namespace Caliburn.Micro
{
    /// <summary>
    /// One action of an element. When its event fires, the method of that name on the element's
    /// data context is invoked through InvokeAction, if ApplyAvailabilityEffect allows it (a
    /// Can{Method} property of the view model, also applied whenever that property changes).
    /// </summary>
    public class ActionMessage
    {
        /// <summary>When false, an event whose view model lacks the method does nothing.</summary>
        public static bool ThrowsExceptions = true;

        public static Action<ActionExecutionContext> InvokeAction = context =>
        {
            var values = MessageBinder.DetermineParameters(context, context.Method.GetParameters());
            var result = context.Method.Invoke(context.Target, values);
            ActionSupport.Run(result, new CoroutineExecutionContext { Source = context.Source, View = context.View, Target = context.Target });
        };

        /// <summary>Enables the element as the guard says, and tells whether the action may run.</summary>
        public static Func<ActionExecutionContext, bool> ApplyAvailabilityEffect = context =>
        {
            var guard = ActionSupport.Guard(context.Target, context.Method.Name);
            if (guard == null) return true;
            return context.Source.IsEnabled = guard();
        };

        private readonly FrameworkElement _element;
        private readonly string _methodName;
        internal readonly string[] Parameters;

        internal ActionMessage(FrameworkElement element, string methodName, string[] parameters)
        {
            _element = element;
            _methodName = methodName;
            Parameters = parameters;
        }

        /// <summary>Starts listening; returns what stops it.</summary>
        internal Action Attach(string eventName)
        {
            var unhook = ActionSupport.Hook(_element, eventName, Invoke);
            INotifyPropertyChanged watched = null;
            PropertyChangedEventHandler guardChanged = (sender, e) =>
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "Can" + _methodName)
                    Apply(sender);
            };
            DependencyPropertyChangedEventHandler contextChanged = (sender, e) =>
            {
                if (watched != null) watched.PropertyChanged -= guardChanged;
                watched = e.NewValue as INotifyPropertyChanged;
                if (watched != null) watched.PropertyChanged += guardChanged;
                Apply(e.NewValue);
            };
            _element.DataContextChanged += contextChanged;
            contextChanged(_element, new DependencyPropertyChangedEventArgs(FrameworkElement.DataContextProperty, null, _element.DataContext));

            return () =>
            {
                unhook();
                _element.DataContextChanged -= contextChanged;
                if (watched != null) watched.PropertyChanged -= guardChanged;
            };
        }

        private void Apply(object target)
        {
            var context = CreateContext(target, null);
            if (context != null)
                ApplyAvailabilityEffect(context);
        }

        private void Invoke(object eventArgs)
        {
            var context = CreateContext(_element.DataContext, eventArgs);
            if (context == null)
            {
                if (ThrowsExceptions)
                    throw new InvalidOperationException("No target found for method " + _methodName + ".");
                return;
            }

            if (ApplyAvailabilityEffect(context))
                InvokeAction(context);
        }

        private ActionExecutionContext CreateContext(object target, object eventArgs)
        {
            var method = ActionSupport.FindMethod(target, _methodName, Parameters.Length);
            return method == null ? null : new ActionExecutionContext
            {
                Message = this,
                Source = _element,
                Target = target,
                Method = method,
                EventArgs = eventArgs,
                View = ActionSupport.FindView(_element, target)
            };
        }
    }

    public class ActionExecutionContext
    {
        public MethodInfo Method { get; internal set; }

        public FrameworkElement Source { get; internal set; }

        public object Target { get; internal set; }

        public DependencyObject View { get; internal set; }

        internal object EventArgs { get; set; }

        internal ActionMessage Message { get; set; }
    }

    public static class MessageBinder
    {
        /// <summary>The values a parameter can name with '$': the event's arguments, the element, its data context, the view, the context.</summary>
        public static readonly Dictionary<string, Func<ActionExecutionContext, object>> SpecialValues = new Dictionary<string, Func<ActionExecutionContext, object>>
        {
            { "$eventargs", c => c.EventArgs },
            { "$datacontext", c => c.Source.DataContext },
            { "$source", c => c.Source },
            { "$view", c => c.View },
            { "$executioncontext", c => c }
        };

        /// <summary>The arguments for the method, from the parameters of the message.</summary>
        public static object[] DetermineParameters(ActionExecutionContext context, ParameterInfo[] requiredParameters) =>
            ActionSupport.DetermineParameters(context.Message.Parameters, requiredParameters, context.View,
                key => SpecialValues.TryGetValue(key, out var value) ? value(context) : key);
    }
}
