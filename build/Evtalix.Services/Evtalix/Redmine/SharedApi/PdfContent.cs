/*
 * Its type selects the issue PDF path; RawBytes holds file bytes.
 */
namespace Evtalix.Redmine.SharedApi
{
    public class PdfContent
    {
        public byte[] RawBytes { get; set; }
    }
}
