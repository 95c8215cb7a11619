using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Evtalix.Framework.Licensing
{
    /// <summary>
    /// Identifies this machine for licensing: an MD5 hash of the machine's name, user, processor
    /// count and operating system, written as five groups of four hex digits.
    /// </summary>
    public static class FingerPrint
    {
        public static string Value()
        {
            var source = string.Join("|", Environment.MachineName, Environment.UserName,
                Environment.ProcessorCount, Environment.OSVersion.Platform, Environment.Is64BitOperatingSystem);

            using (var md5 = MD5.Create())
            {
                var hex = string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(source)).Select(b => b.ToString("X2")));
                return string.Join("-", Enumerable.Range(0, 5).Select(i => hex.Substring(i * 4, 4)));
            }
        }
    }
}
