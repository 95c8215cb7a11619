// Stand-in for Caliburn.Micro 2.x: the Message.Attach attached property, which turns events of an element into view-model actions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Caliburn.Micro
{
    /// <summary>
    /// Takes texts such as "[Event ItemClick] = [Action Save]", "[Action TryClose]" or
    /// "Save(id,name)", several separated by ';'. Without [Event] the element's default event is
    /// used (registered conventions first, else Click).
    /// </summary>
    public static class Message
    {
        public static readonly DependencyProperty AttachProperty = DependencyProperty.RegisterAttached(
            "Attach", typeof(string), typeof(Message), new PropertyMetadata(null, OnAttachChanged));

        private static readonly DependencyProperty DetachProperty = DependencyProperty.RegisterAttached(
            "Detach", typeof(Action), typeof(Message), new PropertyMetadata(null));

        public static void SetAttach(DependencyObject d, string attachText)
        {
            d.SetValue(AttachProperty, attachText);
        }

        private static void OnAttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Action)d.GetValue(DetachProperty))?.Invoke();

            var detach = new List<Action>();
            foreach (var (eventName, methodName, parameters) in ActionSupport.Parse(e.NewValue as string))
            {
                var name = eventName ?? ActionSupport.DefaultEvent(d);
                if (name == null) continue;
                if (d is FrameworkElement element)
                    detach.Add(new ActionMessage(element, methodName, parameters).Attach(name));
                else if (d is System.Windows.FrameworkContentElement content && ActionSupport.AttachContentElement != null)
                    detach.Add(ActionSupport.AttachContentElement(content, name, methodName, parameters));
            }

            d.SetValue(DetachProperty, (Action)(() => detach.ForEach(x => x())));
        }
    }
}
