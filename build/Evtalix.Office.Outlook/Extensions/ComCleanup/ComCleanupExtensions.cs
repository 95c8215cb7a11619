using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Evtalix.Office.Outlook.Extensions.ComCleanup
{
    /// <summary>
    /// Releasing the Outlook objects the code holds: one reference at a time, in a using block
    /// through ComObjectWrapper, or by hand.
    /// </summary>
    public static class ComCleanupExtensions
    {
        public static ComObjectWrapper<T> WithComCleanup<T>(this T resource) where T : class
        {
            return new ComObjectWrapper<T>(resource);
        }

        public static ComObjectWrapper<object> WithComCleanupForObject(this object resource)
        {
            return new ComObjectWrapper<object>(resource);
        }

        /// <summary>
        /// Releases one reference of a COM object; null and objects that are not COM objects are
        /// left alone, as ReleaseCOMObjectDangerAndFinally does.
        /// </summary>
        public static void ReleaseComObject(this object obj)
        {
            if (obj != null && Marshal.IsComObject(obj))
            {
                Marshal.ReleaseComObject(obj);
            }
        }

        /// <summary>
        /// The items of a COM collection as T.
        /// </summary>
        public static IEnumerable<T> ComLinq<T>(this IEnumerable collection)
        {
            return collection.Cast<T>();
        }
    }
}
