/*
 * Selects a template from the main window's resources, using the item itself as the resource key.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evtalix.Framework.Ui.Behaviours.TemplateSelectors
{
    public class StringTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var win = Application.Current.MainWindow;

            if (win == null)
            {
                return null;
            }

            if (item != null)
            {
                // A non-null item must be a string, otherwise this cast throws.
                var resourceKey = (string) item;

                if (win.Resources.Contains(resourceKey))
                {
                    var templateRes = win.FindResource(resourceKey);
                    return templateRes as DataTemplate;
                }
            }

            // Items without a matching key use the "default" resource; FindResource throws if that
            // key is absent.
            return win.FindResource("default") as DataTemplate;
        }
    }
}
