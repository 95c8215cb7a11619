using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace Evtalix.Framework.Extensions
{
    /// <summary>
    /// Reads the images compiled into an assembly's XAML resources (Evtalix.Resrces' icons) as
    /// streams, without WPF.
    /// </summary>
    public static class ResourcesHelper
    {
        private const string ResourcesAssembly = "Evtalix.Resrces";

        /// <summary>
        /// The resource a pack URI names, e.g. pack://application:,,,/Evtalix.Resrces;component/Icons/avatar.gif.
        /// </summary>
        public static Stream GetResourceAsStreamByUri(string uri)
        {
            var part = uri.Substring(uri.IndexOf(",,,/", StringComparison.Ordinal) + 4);
            var assemblyName = part.Substring(0, part.IndexOf(';'));
            var path = part.Substring(part.IndexOf(";component/", StringComparison.Ordinal) + ";component/".Length);
            return Read(assemblyName, key => key == path.ToLowerInvariant());
        }

        /// <summary>
        /// The resource of Evtalix.Resrces with this file name, in whichever folder it is.
        /// </summary>
        public static Stream GetResourceAsStream(string fileName)
        {
            var name = fileName.ToLowerInvariant();
            return Read(ResourcesAssembly, key => key == name || key.EndsWith("/" + name));
        }

        private static Stream Read(string assemblyName, Func<string, bool> match)
        {
            var assembly = Assembly.Load(assemblyName);
            using (var resources = assembly.GetManifestResourceStream(assemblyName + ".g.resources"))
            using (var reader = new ResourceReader(resources))
            {
                var entry = reader.Cast<System.Collections.DictionaryEntry>().First(x => match((string)x.Key));
                var copy = new MemoryStream();
                ((Stream)entry.Value).CopyTo(copy);
                copy.Position = 0;
                return copy;
            }
        }
    }
}
