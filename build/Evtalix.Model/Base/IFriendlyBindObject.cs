namespace Evtalix.Model.Base
{
    /// <summary>
    ///     Exposes the selection and new state of an object bound to a view.
    /// </summary>
    public interface IFriendlyBindObject
    {
        /// <summary>
        ///     Gets/sets the boolean value indicating whether entity is selected.
        /// </summary>
        bool IsSelected { get; set; }

        /// <summary>
        ///     Gets/sets the value indicating whether entity is new.
        /// </summary>
        bool IsNew { get; set; }
    }
}
