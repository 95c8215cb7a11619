/*
 * Chooses a toolbar item's DataTemplate from the item's runtime type. The checks run in a fixed
 * order, so an item that matches more than one type gets the first matching template. Any other
 * item, null included, gets BarCommandTemplate.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evtalix.Framework.Ui
{
    public class BarCommandTemplateSelector : DataTemplateSelector
    {
        public DataTemplate BarCommandTemplate { get; set; }
        public DataTemplate BarSplitMenuTemplate { get; set; }
        public DataTemplate BarTextTemplate { get; set; }
        public DataTemplate BarCheckBoxTemplate { get; set; }
        public DataTemplate BarComboBoxTemplate { get; set; }
    
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is BarSplitMenuCommand)
            {
                return this.BarSplitMenuTemplate;
            }

            if (item is BarText)
            {
                return this.BarTextTemplate;
            }

            if (item is BarCheckBox)
            {
                return this.BarCheckBoxTemplate;
            }

            if (item is BarComboBox)
            {
                return this.BarComboBoxTemplate;
            }

            return this.BarCommandTemplate;
        }
    }
}
