/*
 * Chooses a data template by the runtime type of an item, falling back to a template registered
 * for a base class or interface and caching that match.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Evtalix.Framework.Ui.Behaviours.TemplateSelectors
{
    public class TypedTemplateSelector : DataTemplateSelector
    {
        public TypedTemplateSelector()
        {
            Templates = new TypedTemplatesDictionary();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TypedTemplatesDictionary Templates { get; set; }

        public DataTemplate DefaultTemplate { get; set; }

        public override DataTemplate SelectTemplate(object obj, DependencyObject container)
        {
            var element = container as FrameworkElement;
            // Subclasses can override GetItemValue to select on a value drawn from the item
            // instead of the item itself.
            object x = GetItemValue(obj);

            if (element != null && x != null && Templates != null)
            {
                var type = x.GetType();

                DataTemplate dataTemplate;

                if (Templates.TryGetValue(type, out dataTemplate))
                {
                    return dataTemplate;
                }

                // Takes the first key in dictionary enumeration order that the type is assignable
                // to, so with keys for both a base class and an interface the winner depends on
                // that order.
                var nearestKey = Templates.Keys.FirstOrDefault(i => i.IsAssignableFrom(type));

                if (nearestKey != null)
                {
                    dataTemplate = Templates[nearestKey];
                    // Caches the match under the exact type, so later lookups hit TryGetValue;
                    // this changes the shared Templates dictionary.
                    Templates[type] = dataTemplate;

                    return dataTemplate;
                }
            }

            return DefaultTemplate;
        }

        protected virtual object GetItemValue(object item)
        {
            return item;
        }
    }
}
