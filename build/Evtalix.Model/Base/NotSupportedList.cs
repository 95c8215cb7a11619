using System.Collections.Generic;

namespace Evtalix.Model.Base
{
    /// <summary>
    /// A list marked as unsupported in import or export. IsSupported is always false, whatever the
    /// contents.
    /// </summary>
    public class NotSupportedList<T> : List<T>, INotSupported, ISupportableObject
    {
        /// <summary>
        /// The return type is List&lt;T&gt;, but callers can still detect the unsupported marker
        /// through ISupportableObject.
        /// </summary>
        public static List<T> GetEmpty()
        {
            return new NotSupportedList<T>();
        }

        #region Overrides of ISupportableObject

        /// <summary>
        /// Returns the value indicating if this object is supported.
        /// </summary>
        /// <returns>Value indicating if this object is supported.</returns>
        public bool IsSupported => false;

        #endregion Overrides of ISupportableObject
    }
}
