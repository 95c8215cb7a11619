/*
 * Gives RibbonDefaultCategoryModel items, subclasses included, their own template. Every other
 * item, null included, gets RibbonCategoryTemplate.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evtalix.Framework.Ui
{
    public class RibbonCategoryTemplateSelector : DataTemplateSelector
    {
        public DataTemplate RibbonCategoryTemplate { get; set; }
        public DataTemplate RibbonDefaultCategoryTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is RibbonDefaultCategoryModel)
            {
                return this.RibbonDefaultCategoryTemplate;
            }

            return this.RibbonCategoryTemplate;
        }
    }
}
