/*
 * Keys grid templates by field name: summary and cell data items map to the field name of their
 * summary item or column, so KeyedTemplateSelector picks a template per field.
 */
using DevExpress.Xpf.Grid;

namespace Evtalix.Framework.Ui.Behaviours.TemplateSelectors
{
    public class FieldNameItemTemplateSelector : KeyedTemplateSelector
    {
        protected override string GetItemKey(object item)
        {
            var groupSummaryData = item as GridGroupSummaryData;

            if (groupSummaryData != null)
            {
                return groupSummaryData.SummaryItem.FieldName;
            }

            var groupSummaryColumn = item as GridGroupSummaryColumnData;

            if (groupSummaryColumn != null)
            {
                return groupSummaryColumn.Column.FieldName;
            }

            var totalsSummaryData = item as GridTotalSummaryData;

            if (totalsSummaryData != null)
            {
                return totalsSummaryData.Column.FieldName;
            }

            var cellData = item as GridCellData;

            if (cellData != null)
            {
                return cellData.Column.FieldName;
            }

            // Any other item gets an empty key; unless a template is registered under that key,
            // DefaultTemplate is used.
            return string.Empty;
        }
    }
}
