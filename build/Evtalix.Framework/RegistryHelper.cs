using System;
using System.Linq;
using Microsoft.Win32;

namespace Evtalix.Framework
{
    /// <summary>
    /// Reads what Windows Installer keeps in the registry about installed products.
    /// </summary>
    public static class RegistryHelper
    {
        /// <summary>
        /// The product code of the installed product of an upgrade code, or null when none is
        /// installed. Windows Installer keeps both codes packed (see <see cref="Pack"/>).
        /// </summary>
        public static Guid? GetProductCode(Guid upgradeCode)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\Installer\UpgradeCodes\" + Pack(upgradeCode)))
            {
                var product = key?.GetValueNames().FirstOrDefault(name => name.Length == 32);
                return product == null ? (Guid?)null : new Guid(Pack(product));
            }
        }

        private static string Pack(Guid code) => Pack(code.ToString("N").ToUpperInvariant());

        /// <summary>
        /// Windows Installer's packed form: the first three groups reversed, then each byte's two
        /// digits swapped. Packing twice gives the code back.
        /// </summary>
        private static string Pack(string digits)
        {
            var groups = new[] { digits.Substring(0, 8), digits.Substring(8, 4), digits.Substring(12, 4) }
                .Select(g => new string(g.Reverse().ToArray()));
            var bytes = Enumerable.Range(0, 8).Select(i => new string(new[] { digits[17 + i * 2], digits[16 + i * 2] }));
            return string.Concat(groups.Concat(bytes));
        }
    }
}
