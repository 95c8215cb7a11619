using DevExpress.XtraReports.UI;

namespace Evtalix.TimeTracker.Ui
{
    /// <summary>
    /// The printed time sheet: its data source is the time sheet report view model, with its title,
    /// date, fields and entries.
    /// </summary>
    public class TimeSheetReport : XtraReport
    {
    }
}
