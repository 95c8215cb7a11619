/*
 * Button that opens a DevExpress print preview for a bound grid. The grid comes in through the
 * GridControl dependency property. When the template is applied, a hyperlink named PART_PrintLink
 * is wired to the click handler, which picks the preview call that matches the grid's view type.
 */
namespace Evtalix.Framework.Ui.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;

    using DevExpress.Xpf.Core;
    using DevExpress.Xpf.Grid;

    using Hyperlink = System.Windows.Documents.Hyperlink;

    public class GridControlPrintButton : Button
    {
        public GridControl GridControl
        {
            get { return (GridControl)this.GetValue(GridControlProperty); }

            set { this.SetValue(GridControlProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            DependencyObject printLink = this.GetTemplateChild("PART_PrintLink");
            // If the template lacks this part, or the part is not a Hyperlink, no handler is
            // attached and the button never prints.
            if (printLink is Hyperlink hyperlink)
            {
                hyperlink.Click += this.PrintButtonClick;
            }

            base.OnApplyTemplate();
        }

        private void PrintButtonClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // Only table and tree list views are handled, so any other view type leaves the click
            // without effect. The preview opens over this button's root parent.
            if (this.GridControl.View is TableView tblView)
            {
                tblView.ShowPrintPreview(this.GetRootParent());
            }

            if (this.GridControl.View is TreeListView lstView)
            {
                lstView.ShowPrintPreview(this.GetRootParent());
            }
        }

        public static readonly DependencyProperty GridControlProperty = DependencyProperty.Register(
            "GridControl",
            typeof(GridControl),
            typeof(GridControlPrintButton),
            new PropertyMetadata(null));
    }
}
