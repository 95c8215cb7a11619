// Stand-in for DevExpress XtraPrinting and XtraReports: a report lays its data source out as plain tables (the
// project's report layouts are not part of it), and tables are written to CSV, HTML, MHT, RTF, XLS, XLSX and PDF.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;

namespace DevExpress.XtraPrinting
{
    public interface ILink
    {
        void CreateDocument();
    }

    /// <summary>A printable document: tables, built by a link or a report for the preview to show.</summary>
    internal interface IDocumentSource
    {
        List<DocTable> Tables { get; }

        event Action Created;
    }

    internal sealed class DocTable
    {
        internal string Title;
        internal string[] Headers;
        internal List<string[]> Rows;

        internal IEnumerable<string[]> AllRows => new[] { Headers }.Concat(Rows);

        internal static object Value(object row, string field) => TypeDescriptor.GetProperties(row).Find(field, false)?.GetValue(row);

        internal static string Text(object value) => Convert.ToString(value, CultureInfo.CurrentCulture) ?? "";

        internal static DocTable Of(string title, IEnumerable rows, IList<string> fields) => new DocTable
        {
            Title = title,
            Headers = fields.ToArray(),
            Rows = rows.Cast<object>().Select(r => fields.Select(f => Text(Value(r, f))).ToArray()).ToList()
        };

        /// <summary>One object: its plain properties as field/value rows, then one table per collection property.</summary>
        internal static IEnumerable<DocTable> Describe(object item)
        {
            var fields = new DocTable { Title = item.GetType().Name, Headers = new[] { "Field", "Value" }, Rows = new List<string[]>() };
            var tables = new List<DocTable> { fields };
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(item))
            {
                object value;
                try { value = property.GetValue(item); }
                catch (Exception) { continue; }
                if (value is IEnumerable list && !(value is string))
                {
                    var rows = list.Cast<object>().ToList();
                    var columns = rows.Count == 0 ? new string[0] : TypeDescriptor.GetProperties(rows[0]).Cast<PropertyDescriptor>()
                        .Where(c => c.PropertyType == typeof(string) || !typeof(IEnumerable).IsAssignableFrom(c.PropertyType))
                        .Select(c => c.Name).ToArray();
                    tables.Add(Of(property.Name, rows, columns));
                }
                else
                {
                    fields.Rows.Add(new[] { property.Name, Text(value) });
                }
            }
            return tables;
        }
    }

    internal static class Export
    {
        internal static void Csv(string file, DocTable t) => File.WriteAllText(file, string.Join("\r\n", t.AllRows.Select(r => string.Join(",", r.Select(c =>
            c.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? c : "\"" + c.Replace("\"", "\"\"") + "\"")))), Encoding.UTF8);

        internal static void Html(string file, DocTable t) => File.WriteAllText(file, HtmlText(t), Encoding.UTF8);

        internal static void Mht(string file, DocTable t) => File.WriteAllText(file,
            "MIME-Version: 1.0\r\nContent-Type: multipart/related; boundary=\"part\"\r\n\r\n--part\r\n" +
            "Content-Type: text/html; charset=utf-8\r\nContent-Transfer-Encoding: base64\r\nContent-Location: file:///table.htm\r\n\r\n" +
            Convert.ToBase64String(Encoding.UTF8.GetBytes(HtmlText(t)), Base64FormattingOptions.InsertLineBreaks) + "\r\n--part--\r\n", Encoding.ASCII);

        internal static void Rtf(string file, DocTable t)
        {
            var rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\fs18 ");
            var width = 9000 / Math.Max(1, t.Headers.Length);
            foreach (var row in t.AllRows)
            {
                rtf.Append(@"\trowd");
                for (var i = 1; i <= row.Length; i++) rtf.Append(@"\cellx").Append(i * width);
                foreach (var cell in row)
                {
                    rtf.Append(@"\intbl ").Append(string.Concat(cell.Select(ch => ch == '\\' || ch == '{' || ch == '}' ? "\\" + ch
                        : ch > 127 ? "\\u" + (short)ch + "?" : ch == '\n' ? @"\line " : ch.ToString()))).Append(@"\cell");
                }
                rtf.Append(@"\row ");
            }
            File.WriteAllText(file, rtf.Append('}').ToString(), Encoding.ASCII);
        }

        /// <summary>Excel 2003 XML spreadsheet, which Excel opens as .xls.</summary>
        internal static void Xls(string file, DocTable t) => File.WriteAllText(file,
            "<?xml version=\"1.0\"?><?mso-application progid=\"Excel.Sheet\"?><Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" " +
            "xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\"><Worksheet ss:Name=\"Sheet1\"><Table>" +
            string.Concat(t.AllRows.Select(r => "<Row>" + string.Concat(r.Select(c => "<Cell><Data ss:Type=\"String\">" + SecurityElement.Escape(c) + "</Data></Cell>")) + "</Row>")) +
            "</Table></Worksheet></Workbook>", Encoding.UTF8);

        /// <summary>
        /// Every cell is an inline string holding the value as text in the current culture's
        /// format. Numbers and dates therefore open as text, not as the numeric cells a DevExpress
        /// XLSX export can write.
        /// </summary>
        internal static void Xlsx(string file, DocTable t)
        {
            const string main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
            const string rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
            using (var package = Package.Open(file, FileMode.Create))
            {
                var book = Part(package, "/xl/workbook.xml", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml",
                    "<workbook xmlns=\"" + main + "\" xmlns:r=\"" + rel + "\"><sheets><sheet name=\"Sheet1\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
                package.CreateRelationship(book.Uri, TargetMode.Internal, rel + "/officeDocument");
                Part(package, "/xl/worksheets/sheet1.xml", "application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml",
                    "<worksheet xmlns=\"" + main + "\"><sheetData>" + string.Concat(t.AllRows.Select(r => "<row>" + string.Concat(r.Select(c =>
                        "<c t=\"inlineStr\"><is><t>" + SecurityElement.Escape(c) + "</t></is></c>")) + "</row>")) + "</sheetData></worksheet>");
                book.CreateRelationship(new Uri("worksheets/sheet1.xml", UriKind.Relative), TargetMode.Internal, rel + "/worksheet", "rId1");
            }
        }

        /// <summary>Landscape A4 pages of 50 text lines, one line a row, cells split by " | ".</summary>
        internal static void Pdf(string file, DocTable t)
        {
            // Unlike the DevExpress PDF export, which draws the report's laid-out pages, this
            // writes each row as one plain Helvetica text line. Line breaks become spaces, lines
            // over 160 characters are cut, and characters that code page 1252 lacks are not kept
            // as they are.
            var lines = t.AllRows.Select(r => string.Join(" | ", r).Replace('\r', ' ').Replace('\n', ' '))
                .Select(l => l.Length > 160 ? l.Substring(0, 160) : l).ToList();
            var objects = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", null,
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>" };
            var pages = new List<string>();
            for (var first = 0; first == 0 || first < lines.Count; first += 50)
            {
                var text = "BT /F1 9 Tf 11 TL 30 560 Td\n" + string.Concat(lines.Skip(first).Take(50).Select(l =>
                    "(" + l.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") '\n")) + "ET";
                objects.Add("<< /Length " + text.Length + " >>\nstream\n" + text + "\nendstream");
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 842 595] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (objects.Count) + " 0 R >>");
                pages.Add(objects.Count + " 0 R");
            }
            objects[1] = "<< /Type /Pages /Kids [" + string.Join(" ", pages) + "] /Count " + pages.Count + " >>";
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (var i = 0; i < objects.Count; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            var xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (var offset in offsets) pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            File.WriteAllBytes(file, Encoding.GetEncoding(1252).GetBytes(pdf.ToString()));
        }

        private static string HtmlText(DocTable t) => "<html><head><meta charset=\"utf-8\"></head><body><table border=\"1\">" +
            string.Concat(t.AllRows.Select((r, i) => "<tr>" + string.Concat(r.Select(c => (i == 0 ? "<th>" : "<td>") + WebUtility.HtmlEncode(c)
                + (i == 0 ? "</th>" : "</td>"))) + "</tr>")) + "</table></body></html>";

        private static PackagePart Part(Package package, string uri, string contentType, string xml)
        {
            var part = package.CreatePart(new Uri(uri, UriKind.Relative), contentType);
            using (var writer = new StreamWriter(part.GetStream())) writer.Write(xml);
            return part;
        }
    }
}

namespace DevExpress.XtraPrinting.Drawing
{
    public enum DirectionMode { ForwardDiagonal }

    /// <summary>Text printed across a report's pages; the stand-in prints it above the report's tables.</summary>
    public class Watermark
    {
        public string Text { get; set; }

        public DirectionMode TextDirection { get; set; }

        public System.Drawing.Color ForeColor { get; set; }

        public System.Drawing.Font Font { get; set; }

        /// <summary>0 (opaque) to 255 (invisible).</summary>
        public int TextTransparency { get; set; }
    }
}

namespace DevExpress.XtraReports.Parameters
{
    /// <summary>A value the report is built with, such as the dates of its period.</summary>
    public class Parameter
    {
        public string Name { get; set; }

        public object Value { get; set; }
    }
}

namespace DevExpress.XtraReports
{
    public interface IReport { }
}

namespace DevExpress.XtraReports.UI
{
    using DevExpress.XtraPrinting;

    /// <summary>
    /// Base of the project's reports. The layouts the subclasses were designed with are not part of the stand-in:
    /// CreateDocument lays each data source row out as its fields and one table per collection it holds.
    /// </summary>
    public class XtraReport : IReport, ILink, IDocumentSource
    {
        private List<DocTable> _tables;
        private Action _created;

        public object DataSource { get; set; }

        /// <summary>Whether to ask for parameter values first; the stand-in has no parameter prompt.</summary>
        public bool RequestParameters { get; set; } = true;

        /// <summary>
        /// Only Text is used, as a title table placed first. Font, ForeColor, TextDirection and
        /// TextTransparency have no effect here, while DevExpress draws the watermark text on each
        /// page with them.
        /// </summary>
        public DevExpress.XtraPrinting.Drawing.Watermark Watermark { get; } = new DevExpress.XtraPrinting.Drawing.Watermark();

        List<DocTable> IDocumentSource.Tables => _tables;

        event Action IDocumentSource.Created { add => _created += value; remove => _created -= value; }

        public void CreateDocument()
        {
            // Each non-null item of a list DataSource, or a lone non-null DataSource, becomes its
            // own field table plus tables for its collections. DevExpress instead fills the
            // report's bands from the data source.
            var rows = DataSource is IEnumerable list && !(DataSource is string) ? list.Cast<object>() : new[] { DataSource };
            _tables = rows.Where(r => r != null).SelectMany(DocTable.Describe).ToList();
            if (!string.IsNullOrEmpty(Watermark.Text))
                _tables.Insert(0, new DocTable { Title = Watermark.Text, Headers = new string[0], Rows = new List<string[]>() });
            _created?.Invoke();
        }
    }
}
