using System.Web;

namespace Evtalix.Services
{
    public static class FileNameExtensions
    {
        /// <summary>
        /// The MIME type an upload of the file is sent as, from the file name's extension;
        /// application/octet-stream for an unknown one.
        /// </summary>
        public static string GetContentType(this string fileName)
        {
            return MimeMapping.GetMimeMapping(fileName ?? string.Empty);
        }
    }
}
