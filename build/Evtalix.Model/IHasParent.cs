namespace Evtalix.Model {
    /// <summary>
    ///     Allows to model a hierarchical entities.
    /// </summary>
    public interface IHasParent {

        /// <summary>
        ///     Gets/sets the name of this entity.
        /// </summary>
        /// <valuev>
        ///     The name.
        /// </valuev>
        string Name { get; set; }


        /// <summary>
        ///     Gets/sets the ParentId of this entity.
        /// </summary>
        /// <valuev>
        ///     The parent id.
        /// </valuev>
        string ParentId { get; set; }
    }
}
