// Stand-in for Caliburn.Micro 2.x: the plumbing shared by the actions of elements and of content elements (parsing, event hooks, guards, parameters).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;

namespace Caliburn.Micro
{
    internal static class ActionSupport
    {
        /// <summary>Default events by element, added by the convention add-ons (DevExpress).</summary>
        internal static readonly List<Func<object, string>> EventConventions = new List<Func<object, string>>();

        /// <summary>Attaches an action to a content element; set by the FrameworkContentElement add-on.</summary>
        internal static Func<System.Windows.FrameworkContentElement, string, string, string[], Action> AttachContentElement;

        private static readonly Regex EventPart = new Regex(@"\[\s*Event\s+(\w+)\s*\]");
        private static readonly Regex ActionPart = new Regex(@"\[\s*Action\s+([^\]]+)\]");
        private static readonly Regex Call = new Regex(@"^\s*(\w+)\s*(?:\((.*)\))?\s*$");

        internal static IEnumerable<(string Event, string Method, string[] Parameters)> Parse(string text)
        {
            foreach (var part in (text ?? "").Split(';').Where(x => !string.IsNullOrWhiteSpace(x)))
            {
                var eventMatch = EventPart.Match(part);
                var actionMatch = ActionPart.Match(part);
                var call = Call.Match(actionMatch.Success ? actionMatch.Groups[1].Value : part);
                if (!call.Success) throw new FormatException("Cannot read the action of \"" + part + "\".");
                var parameters = call.Groups[2].Success && call.Groups[2].Value.Trim().Length > 0
                    ? call.Groups[2].Value.Split(',').Select(x => x.Trim()).ToArray()
                    : new string[0];
                yield return (eventMatch.Success ? eventMatch.Groups[1].Value : null, call.Groups[1].Value, parameters);
            }
        }

        internal static string DefaultEvent(object element) =>
            EventConventions.Select(x => x(element)).FirstOrDefault(x => x != null)
            ?? (element.GetType().GetEvent("Click") != null ? "Click" : null);

        /// <summary>Calls onEvent with the event's arguments each time the element raises the event; returns the unhook.</summary>
        internal static Action Hook(object element, string eventName, Action<object> onEvent)
        {
            var info = element.GetType().GetEvent(eventName)
                ?? throw new InvalidOperationException(element.GetType() + " has no event " + eventName + ".");
            var handler = Delegate.CreateDelegate(info.EventHandlerType, new Relay(onEvent), typeof(Relay).GetMethod(nameof(Relay.Handle)));
            info.AddEventHandler(element, handler);
            return () => info.RemoveEventHandler(element, handler);
        }

        /// <summary>The public method of that name taking that many arguments (optional ones may be left out).</summary>
        internal static MethodInfo FindMethod(object target, string name, int count) =>
            target?.GetType().GetMethods().Where(x => x.Name == name)
                .FirstOrDefault(x => x.GetParameters().Count(p => !p.IsOptional) <= count && count <= x.GetParameters().Length);

        /// <summary>Reads the Can{Method} property of the target, or null when there is none.</summary>
        internal static Func<bool> Guard(object target, string methodName)
        {
            var property = target?.GetType().GetProperty("Can" + methodName);
            return property == null || property.PropertyType != typeof(bool) ? null : (Func<bool>)(() => (bool)property.GetValue(target));
        }

        /// <summary>The outermost element around the given one that still has the same data context.</summary>
        internal static DependencyObject FindView(DependencyObject element, object target)
        {
            var view = element;
            for (var current = Parent(element); current != null; current = Parent(current))
            {
                var dataContext = current is FrameworkElement fe ? fe.DataContext : (current as System.Windows.FrameworkContentElement)?.DataContext;
                if (dataContext != target) break;
                view = current;
            }

            return view;
        }

        private static DependencyObject Parent(DependencyObject element) =>
            LogicalTreeHelper.GetParent(element) ?? (element is Visual ? VisualTreeHelper.GetParent(element) : null);

        /// <summary>
        /// Each parameter text gives one argument: "$name" a special value, a quoted text itself,
        /// the name of an element in the view that element's value, anything else the text, which
        /// is then converted to the parameter's type. Missing optional arguments take their default.
        /// </summary>
        internal static object[] DetermineParameters(string[] texts, ParameterInfo[] parameters, DependencyObject view, Func<string, object> special)
        {
            var values = new object[parameters.Length];
            for (var i = 0; i < parameters.Length; i++)
            {
                var type = parameters[i].ParameterType;
                if (i >= texts.Length)
                {
                    values[i] = parameters[i].HasDefaultValue ? parameters[i].DefaultValue : Default(type);
                    continue;
                }

                var text = texts[i];
                object value;
                if (text.StartsWith("$"))
                    value = special(text.ToLowerInvariant());
                else if (text.Length > 1 && (text[0] == '\'' || text[0] == '"') && text[text.Length - 1] == text[0])
                    value = text.Substring(1, text.Length - 2);
                else if (view != null && LogicalTreeHelper.FindLogicalNode(view, text) is DependencyObject element)
                    value = ValueOf(element);
                else
                    value = text;
                values[i] = Coerce(value, type);
            }

            return values;
        }

        private static object ValueOf(DependencyObject element)
        {
            var property = new[] { "Text", "SelectedItem", "IsChecked", "Value" }
                .Select(x => element.GetType().GetProperty(x)).FirstOrDefault(x => x != null)
                ?? element.GetType().GetProperty("DataContext");
            return property?.GetValue(element);
        }

        private static object Coerce(object value, Type type)
        {
            if (value == null) return Default(type);
            if (type.IsInstanceOfType(value)) return value;
            var converter = TypeDescriptor.GetConverter(type);
            if (value is string text && converter.CanConvertFrom(typeof(string)))
                return converter.ConvertFromInvariantString(text);
            return Convert.ChangeType(value, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
        }

        private static object Default(Type type) => type.IsValueType ? Activator.CreateInstance(type) : null;

        /// <summary>Runs what an action returned when it is a result or a sequence of results; a failure is rethrown on the UI thread.</summary>
        internal static void Run(object result, CoroutineExecutionContext context)
        {
            if (result is IResult single) result = new[] { single };
            if (result is IEnumerable<IResult> sequence) result = sequence.GetEnumerator();
            if (result is IEnumerator<IResult> coroutine)
                Coroutine.BeginExecute(coroutine, context, (sender, e) =>
                {
                    if (e.Error != null)
                        PlatformProvider.Current.BeginOnUIThread(() => ExceptionDispatchInfo.Capture(e.Error).Throw());
                });
        }

        private sealed class Relay
        {
            private readonly Action<object> _onEvent;

            public Relay(Action<object> onEvent)
            {
                _onEvent = onEvent;
            }

            public void Handle(object sender, EventArgs e) => _onEvent(e);
        }
    }
}
