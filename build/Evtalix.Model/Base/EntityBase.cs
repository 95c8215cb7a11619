using SQLite;
using System.Diagnostics;

namespace Evtalix.Model.Base {
	/// <summary>
	/// The debugger display reads Name from the entity reference type.
	/// </summary>
	[DebuggerDisplay("[{EntityName}]#{Id}:{Name}")]
	public abstract class EntityBase : EntityRef, IFriendlyBindObject, ISupportableObject {
		/// <summary>
		/// The Ignore attributes below keep these UI and state flags out of the SQLite table
		/// mapping.
		/// </summary>
		private bool _isSupported;
		private bool _isSelected;

		private bool _isNew;

		/// <summary>
		///    Initializes a new instance of the EntityBase class.
		/// </summary>
		protected EntityBase() {
			// Entities start as supported. Clear this to mark one as not carried by an import or
			// export.
			IsSupported = true;
		}

		/// <summary>
		///    Gets the name of this entity.
		/// </summary>
		[Ignore]
		public virtual string EntityName {
			// Returns the runtime type name, so subclasses such as User or Workflow report their
			// own name unless they override it.
			get { return GetType().Name; }
		}

		/// <summary>
		///    Validates the entity.
		/// </summary>
		/// <remarks>
		///    Override this member to add custom validation logic.
		/// </remarks>
		public virtual void Validate() {
		}

		/// <summary>
		///    Gets the string value of this instance.
		/// </summary>
		/// <returns>The string value of this instance.</returns>
		public override string ToString() {
			// For example, a User with Id 5 gives "User #5", and Name is not included.
			return EntityName + " #" + Id;
		}

        #region Implementation of IFriendlyBindObject

        /// <summary>
        /// Gets the boolean value indicating whether object is supported.
        /// </summary>
        [Ignore]
        public bool IsSupported {
            get => _isSupported;
            set {
                if (_isSupported == value) {
                    return;
                }
                _isSupported = value;
                NotifyOfPropertyChange(nameof(IsSupported));
            }
        }

        /// <summary>
        /// Gets the value indicating if the object is selected.
        /// </summary>
        [Ignore]
        public bool IsSelected {
            get => _isSelected;
            set {
                if (_isSelected == value) {
                    return;
                }
                _isSelected = value;
                NotifyOfPropertyChange(nameof(IsSelected));
            }
        }

        /// <summary>
        /// Gets/sets the value indicating whether entity is new
        /// </summary>
        [Ignore]
        public bool IsNew {
            // Unlike the generic base, this flag is stored and set by callers. It is not derived
            // from Id.
            get => _isNew;
            set {
                if (_isNew == value) {
                    return;
                }
                _isNew = value;
                NotifyOfPropertyChange(nameof(IsNew));
            }
        }
        #endregion
	}
}
