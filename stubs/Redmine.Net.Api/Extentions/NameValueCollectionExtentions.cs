// Stand-in for redmine-net-api's extension helpers (Redmine.Net.Api.Extentions, as the library spells
// it): the request filters as a query string.
using System;
using System.Collections.Specialized;
using System.Linq;

namespace Redmine.Net.Api.Extentions
{
    public static class NameValueCollectionExtentions
    {
        /// <summary>"a=1&amp;b=x%20y" from the filters, each value escaped; empty when there are none.</summary>
        public static string ToQueryString(this NameValueCollection parameters)
        {
            if (parameters == null)
                return string.Empty;
            return string.Join("&", parameters.AllKeys.Where(k => k != null)
                .Select(k => Uri.EscapeDataString(k) + "=" + Uri.EscapeDataString(parameters[k] ?? "")));
        }
    }
}
