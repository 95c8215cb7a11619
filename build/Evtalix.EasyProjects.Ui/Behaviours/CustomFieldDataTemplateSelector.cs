/*
 * Picks the WPF template for a custom field editor from the bound item's FieldTypeEnum, and for
 * list-like fields from its IsMultiple flag. SelectTemplate only returns one of the nine template
 * properties, so any of them left unassigned yields null. Anything it does not recognise falls
 * back to TextDataTemplate.
 */
using Evtalix.Model;
using System.Windows;
using System.Windows.Controls;

namespace Evtalix.EasyProjects.Ui.Behaviours
{
   public class CustomFieldDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate TextDataTemplate { get; set; }
        public DataTemplate NumericDataTemplate { get; set; }
        public DataTemplate DateDataTemplate { get; set; }
        public DataTemplate FloatDataTemplate { get; set; }
        public DataTemplate LongTextDataTemplate { get; set; }
        public DataTemplate BoolDataTemplate { get; set; }
        public DataTemplate ListDataTemplate { get; set; }
        public DataTemplate ListMultiSelectDataTemplate { get; set; }
        public DataTemplate ComputedDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Items that are not a CustomField, null included, get the text template.
            if (!(item is CustomField customField))
                return TextDataTemplate;
            if (customField.FieldTypeEnum == FieldType.String)
                return TextDataTemplate;
            // List and TextMultiSelection share one branch where only IsMultiple decides, so a
            // TextMultiSelection field with IsMultiple false gets the single-select list template.
            if (customField.FieldTypeEnum == FieldType.List || customField.FieldTypeEnum == FieldType.TextMultiSelection)
            {
                if (!customField.IsMultiple)
                    return ListDataTemplate;
                return ListMultiSelectDataTemplate;
            }

            if (customField.FieldTypeEnum == FieldType.Numeric)
                return NumericDataTemplate;

            if (customField.FieldTypeEnum == FieldType.Decimal)
                return FloatDataTemplate;

            if (customField.FieldTypeEnum == FieldType.Date)
                return DateDataTemplate;

            if (customField.FieldTypeEnum == FieldType.Boolean)
                return BoolDataTemplate;

            if (customField.FieldTypeEnum == FieldType.TextArea)
                return LongTextDataTemplate;

            if (customField.FieldTypeEnum == FieldType.Computed)
                return ComputedDataTemplate;
            // Any FieldType value not tested above is shown with the plain text editor.
            return TextDataTemplate;
        }
    }
}
