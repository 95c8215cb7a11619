using DevExpress.XtraReports.UI;

namespace Evtalix.TimeTracker.Ui
{
    /// <summary>
    /// The invoice the invoice window prints: its data source is the invoice view model, with the
    /// invoice and its time entries.
    /// </summary>
    public class InvoiceReport : XtraReport
    {
    }
}
