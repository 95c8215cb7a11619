using System.Diagnostics;

namespace Evtalix.Model.Base {
    /// <summary>
    /// The generic variant has no IsSupported or IsSelected state and raises no notifications of
    /// its own.
    /// </summary>
    [DebuggerDisplay("[{EntityName}]#{Id}:{Name}")]
    public abstract class EntityBase<T> : EntityRef<T> where T : EntityBase {

        /// <summary>
        ///     Gets the name of this entity.
        /// </summary>
        public virtual string EntityName {
            get { return GetType().Name; }
        }

        /// <summary>
        ///     Validates the entity.
        /// </summary>
        /// <remarks>
        ///     Override this member to add custom validation logic.
        /// </remarks>
        public virtual void Validate() {
        }

        /// <summary>
        ///     Gets the string value of this instance.
        /// </summary>
        /// <returns>The string value of this instance.</returns>
        public override string ToString() {
            return EntityName + " #" + Id;
        }

        /// <summary>
        /// Gets the value indicating whether entity is new.
        /// </summary>
        public bool IsNew => Id.IsEmptyId();
    }
}
