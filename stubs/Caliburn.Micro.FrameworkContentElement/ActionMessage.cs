// Stand-in for the Caliburn.Micro FrameworkContentElement add-on: ActionMessage, ActionExecutionContext and MessageBinder for content elements.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;

namespace Caliburn.Micro.FrameworkContentElement
{
    /// <summary>
    /// The action of a content element (Message.Attach on a FrameworkContentElement): when its
    /// event fires, the method of that name on the element's data context is invoked through
    /// InvokeAction, unless a false Can{Method} property of the view model forbids it.
    /// </summary>
    public class ActionMessage
    {
        public static Action<ActionExecutionContext> InvokeAction = context =>
        {
            var values = MessageBinder.DetermineParameters(context, context.Method.GetParameters());
            var result = context.Method.Invoke(context.Target, values);
            ActionSupport.Run(result, new Caliburn.Micro.CoroutineExecutionContext { Source = context.Source, View = context.View, Target = context.Target });
        };

        static ActionMessage()
        {
            // Message.Attach hands content elements to this add-on once it is in use.
            ActionSupport.AttachContentElement = (element, eventName, methodName, parameters) =>
                new ActionMessage(element, methodName, parameters).Attach(eventName);
        }

        private readonly System.Windows.FrameworkContentElement _element;
        private readonly string _methodName;
        internal readonly string[] Parameters;

        private ActionMessage(System.Windows.FrameworkContentElement element, string methodName, string[] parameters)
        {
            _element = element;
            _methodName = methodName;
            Parameters = parameters;
        }

        private Action Attach(string eventName) => ActionSupport.Hook(_element, eventName, Invoke);

        private void Invoke(object eventArgs)
        {
            var target = _element.DataContext;
            var method = ActionSupport.FindMethod(target, _methodName, Parameters.Length);
            if (method == null)
            {
                if (Caliburn.Micro.ActionMessage.ThrowsExceptions)
                    throw new InvalidOperationException("No target found for method " + _methodName + ".");
                return;
            }

            var guard = ActionSupport.Guard(target, _methodName);
            if (guard != null && !(_element.IsEnabled = guard()))
                return;

            InvokeAction(new ActionExecutionContext
            {
                Message = this,
                Source = _element,
                Target = target,
                Method = method,
                EventArgs = eventArgs,
                View = ActionSupport.FindView(_element, target)
            });
        }
    }

    public class ActionExecutionContext
    {
        public MethodInfo Method { get; internal set; }

        public System.Windows.FrameworkContentElement Source { get; internal set; }

        public object Target { get; internal set; }

        public DependencyObject View { get; internal set; }

        internal object EventArgs { get; set; }

        internal ActionMessage Message { get; set; }
    }

    public static class MessageBinder
    {
        private static readonly Dictionary<string, Func<ActionExecutionContext, object>> SpecialValues = new Dictionary<string, Func<ActionExecutionContext, object>>
        {
            { "$eventargs", c => c.EventArgs },
            { "$datacontext", c => c.Source.DataContext },
            { "$source", c => c.Source },
            { "$view", c => c.View },
            { "$executioncontext", c => c }
        };

        /// <summary>The arguments for the method, read as the platform's MessageBinder reads them.</summary>
        public static object[] DetermineParameters(ActionExecutionContext context, ParameterInfo[] requiredParameters) =>
            ActionSupport.DetermineParameters(context.Message.Parameters, requiredParameters, context.View,
                key => SpecialValues.TryGetValue(key, out var value) ? value(context) : key);
    }
}
