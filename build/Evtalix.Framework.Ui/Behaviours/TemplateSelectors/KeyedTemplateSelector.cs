/*
 * Chooses a data template by looking up a string key derived from the item, returning
 * DefaultTemplate when no key matches.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Evtalix.Framework.Ui.Behaviours.TemplateSelectors
{
    public class KeyedTemplateSelector : DataTemplateSelector
    {
        public KeyedTemplateSelector()
        {
            Templates = new KeyedTemplatesDictionary();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public KeyedTemplatesDictionary Templates { get; set; }

        public DataTemplate DefaultTemplate { get; set; }

        public override DataTemplate SelectTemplate(object obj, DependencyObject container)
        {
            var element = container as FrameworkElement;
            var key = GetItemKey(obj);

            DataTemplate dataTemplate;

            // A null item, a container that is not a FrameworkElement, or a null dictionary also
            // falls back to DefaultTemplate.
            if (element != null && obj != null && Templates != null && Templates.TryGetValue(key, out dataTemplate))
            {
                return dataTemplate;
            }

            return DefaultTemplate;
        }

        /// <summary>
        /// The base key is the item's ToString text; subclasses derive other keys.
        /// </summary>
        protected virtual string GetItemKey(object item)
        {
            return (item ?? string.Empty).ToString();
        }
    }
}
