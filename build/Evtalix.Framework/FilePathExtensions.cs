/*
 * Removes every character the platform forbids in file names from a string, returning empty for
 * null or empty input.
 */
using System.IO;
using System.Linq;

namespace Evtalix.Framework
{
    public static class FilePathExtensions
    {
        public static string EscapeForFileName(this string path)
        {
            if (string.IsNullOrEmpty(path))
                return string.Empty;

            // For example, "a:b?c" becomes "abc" on Windows.
            var aggregate = Path.GetInvalidFileNameChars()
                .Aggregate(path, (current, c) => current.Replace(c.ToString(), string.Empty));

            return aggregate;
        }


    }
}
