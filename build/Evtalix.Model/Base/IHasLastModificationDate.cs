using System;

namespace Evtalix.Model.Base
{
    /// <summary>
    ///     Exposes functionality to determine if an object has a last modification date.
    /// </summary>
    public interface IHasLastModificationDate
    {
        /// <summary>
        ///     Gets/sets the dateTime of the last modification.
        /// </summary>
        DateTime? LastModificationDate { get; set; }
    }
}
