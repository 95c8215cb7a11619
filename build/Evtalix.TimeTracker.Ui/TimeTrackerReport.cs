using System;
using System.Drawing;
using DevExpress.XtraPrinting.Drawing;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;

namespace Evtalix.TimeTracker.Ui
{
    /// <summary>
    /// The time report the report window prints: its data source is the report view model, whose
    /// entries of the period are the report's rows. FromDate and ToDate hold the period.
    /// </summary>
    public class TimeTrackerReport : XtraReport
    {
        public Parameter FromDate { get; } = new Parameter { Name = nameof(FromDate) };

        public Parameter ToDate { get; } = new Parameter { Name = nameof(ToDate) };

        /// <summary>
        /// Prints the text across every page; opacity runs from 0 (invisible) to 255 (opaque).
        /// </summary>
        public void WriteWatermark(string text, Color watermarkTextColor, float fontSize, DirectionMode direction, int opacity)
        {
            Watermark.Text = text;
            Watermark.ForeColor = watermarkTextColor;
            Watermark.Font = new Font(FontFamily.GenericSansSerif, fontSize);
            Watermark.TextDirection = direction;
            Watermark.TextTransparency = 255 - Math.Max(0, Math.Min(255, opacity));
        }
    }
}
