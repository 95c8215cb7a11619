/*
 * Describes one licensed product: where its license file lives, its version, release and company
 * details, the message class names for its item types, service defaults, named links and a
 * fingerprint source. Descriptive text is settable, while identifiers such as message classes are
 * read-only.
 */
using System;
using System.Collections.Generic;
using Evtalix.Framework.Core;

namespace Evtalix.Framework.Licensing
{
    public interface IProductInfo
    {
        string LicenseFilePath { get; }
        LicenseProduct Product { get; }
        string Version { get; set; }
        DateTime ReleaseDate { get; set; }
        string Company { get; set; }
        string ProductName { get; set; }
        string ServiceName { get; set; }
        string Copyright { get; set; }
        string Description { get; set; }
        string StoreDisplayName { get; set; }
        string StoreFileName { get; }
        string TaskMessageClass { get; }
        string CustomerMessageClass { get; }
        string UserMessageClass { get; }
        string PostMessageClass { get; }
        string CalendarEventMessageClass { get; }
        string TaskCalendarEventMessageClass { get; }
        string DefaultServiceUrl { get; }
        Dictionary<ProductLinks, string> Links { get; set; }
        /// <summary>
        /// Held as a delegate, so the fingerprint string is produced each time it is called rather
        /// than stored.
        /// </summary>
        Func<string> FingerPrintFunc { get; }
        string PrefixKeyIDIntoSubject { get; }
        string DefaultPrefix { get; }
        string TaskDisplayName { get; }
        string StartTimeCustomFieldName { get; }
        string EndTimeCustomFieldName { get; }
    }
}
